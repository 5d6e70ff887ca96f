using UnityEngine;

/// <summary>
/// A VFX effect related to the train
/// </summary>
public abstract class TrainVFX : BaseTrainVFX
{
    /// <summary>
    /// The type of VFX
    /// </summary>
    public virtual TrainVFXController.eTrainVFX Type { get { return TrainVFXController.eTrainVFX.NONE; } }
}

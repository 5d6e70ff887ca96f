using UnityEngine;

/// <summary>
/// Character Preview class for the Character Selection.
/// </summary>
public class CharacterSelectionPreview : CharacterPreview
{
    /// <summary>
    /// The CharacterPreviewTrackController controlling the tracks and the train movement.
    /// </summary>
    [SerializeField]
    protected CharacterPreviewTrackController m_TrackController;

    #region MonoBehaviour Functions

    /// <summary>
    /// Called when the script is loaded.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Init runs before the train anchor is swapped for the rotation anchor. The base Init
        // reads no train anchor, so the swap only affects later placements.
        m_TrackController.Init();
        m_TrackController.TrainAnchor = m_RotationAnchor;
    }

    #endregion

    /// <summary>
    /// Called when the trains starts to load.
    /// </summary>
    protected override void OnTrainLoadingBegin()
    {
        base.OnTrainLoadingBegin();
        m_TrackController.OnNewTrainLoadingBegin();
    }

    /// <summary>
    /// Called when the train loading is finished.
    /// </summary>
    protected override void OnTrainLoadingEnd()
    {
        base.OnTrainLoadingEnd();
        // This runs after the base call so that m_ActiveTrain already holds the loaded train.
        m_TrackController.SetTrainToAppearanceAnchor(m_ActiveTrain);
    }

    /// <summary>
    /// Removes the train given in parameter from the scene through the track controller.
    /// </summary>
    /// <param name="trainVisualToRemove">The train visual to remove.</param>
    protected override void RemoveTrain(TrainVisual trainVisualToRemove)
    {
        // The base is not called, so the track controller alone removes and destroys the train.
        m_TrackController.RemoveTrain(trainVisualToRemove);
    }

    /// <summary>
    /// Resets the rotation anchor rotation, nulling the euler.
    /// </summary>
    protected override void ResetRotationAnchor()
    {
        // Nothing here
    }

    /// <summary>
    /// Sets the circle radius by giving it the train height to make the train visual "sit" on the ground.
    /// </summary>
    protected override void SetCircleRadius()
    {
        // Nothing here
    }

    /// <summary>
    /// Handles train visual rotation.
    /// </summary>
    protected override void HandleRotation()
    {
        // Nothing here
    }

    /// <summary>
    /// Handles train sliding.
    /// </summary>
    protected override void HandleTrainSliding()
    {
        // Nothing here
    }
}

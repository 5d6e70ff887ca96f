using UnityEngine;

/// <summary>
/// The prefab "Prefabs/Trains/BasicTrain": a train controller driving a race vehicle on the rails.
/// </summary>
public class BasicTrain : TrainController
{
    [SerializeField]
    protected GGTVehicleBase m_TrainVehicle;

    protected void Awake()
    {
        m_Vehicle = m_TrainVehicle;
    }
}

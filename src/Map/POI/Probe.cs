using UnityEngine;

/// <summary>
/// A vehicle sent along the rails ahead of time to find something; subclasses say what, each update
/// </summary>
public class Probe : VehicleBase
{
    [SerializeField]
    protected float m_SearchVelocity;

    public virtual void UpdateProbe(float deltaTime)
    {
    }
}

using UnityEngine;

/// <summary>
/// A trigger that tells when a player's vehicle enters it; with a target vehicle, only that one counts
/// </summary>
public class PlayerDetector : MonoBehaviour
{
    public delegate void OnPlayerEvent(Player player);

    public OnPlayerEvent m_OnPlayerEnter;

    protected VehicleBase m_TargetVehicle;

    public VehicleBase TargetVehicle
    {
        get { return m_TargetVehicle; }
        set { m_TargetVehicle = value; }
    }

    private void OnTriggerEnter(Collider other)
    {
        Player player = other.transform.GetComponent<Player>();

        if (player == null || (m_TargetVehicle != null && player.Vehicle != m_TargetVehicle))
        {
            return;
        }

        if (m_OnPlayerEnter != null)
        {
            m_OnPlayerEnter(player);
        }
    }
}

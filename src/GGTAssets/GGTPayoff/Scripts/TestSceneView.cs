/*
 * Test scene startup that first initializes the game scene services and then sets up two players
 * the same way: Init each player, place its vehicle on its assigned start TrackPath at the
 * vehicle's current position, and set its target velocity ratio to 1.
 */
using UnityEngine;
using DG.Tweening;

public class TestSceneView : MonoBehaviour
{

    [SerializeField]
    protected Player m_PlayerOne = null;

    [SerializeField]
    protected TrackPath m_PlayerOneStartTrackPath = null;

    [SerializeField]
    protected Player m_PlayerTwo = null;

    [SerializeField]
    protected TrackPath m_PlayerTwoStartTrackPath = null;



    // Unity Callbacks ===================================================================================
    protected void Start()
    {
        GameSceneServices.Instance.Init();

        // player one

        m_PlayerOne.Init();
        m_PlayerOne.Vehicle.InitPosition(m_PlayerOneStartTrackPath, m_PlayerOne.Vehicle.transform.position);

        m_PlayerOne.TargetVelocityRatio = 1;


        // player two
        m_PlayerTwo.Init();
        m_PlayerTwo.Vehicle.InitPosition(m_PlayerTwoStartTrackPath, m_PlayerTwo.Vehicle.transform.position);

        m_PlayerTwo.TargetVelocityRatio = 1;
    }

}

using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The mission map's ambient loops, each started by its own Awake as the map scene loads it.
public class MapAmbienceTests : EngineTest
{
    [Fact]
    public void WindmillLighthouseAndCraneTurnOnTheirEasedLoops()
    {
        foreach (var scene in new[] { "MapWindmill", "MapLighthouse", "MapCranky" }) SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        // The scenes load as the next frame begins, and their tweens run from that frame on.
        EngineHost.Frames(150);
        var fan = GameObject.Find("MapWindmill").transform.Find("m_Fan");
        var light = GameObject.Find("MapLighthouse").transform.Find("m_RotationAnchor");
        var arm = GameObject.Find("MapCranky").transform.Find("m_Head");

        // 5 s in: the fan and the light turn evenly (10 s and 15 s a turn); the arm, after 3 s of waiting,
        // is 2 s into its 8 s half turn, eased out (quad): 180 * (1 - 0.75^2).
        AssertTurned(fan, 180f);
        AssertTurned(light, 120f);
        AssertTurned(arm, 78.75f);

        // 27 s in: past a full period each; the arm swung out and back (22 s) and is as far into its next swing.
        EngineHost.Frames(660);
        AssertTurned(fan, 972f);
        AssertTurned(light, 648f);
        AssertTurned(arm, 78.75f);
    }

    static void AssertTurned(Transform t, float degreesAboutY)
    {
        float off = Quaternion.Angle(t.localRotation, Quaternion.Euler(0f, degreesAboutY, 0f));
        Assert.True(off < 0.5f, t.name + " is at " + t.localEulerAngles + ", expected " + degreesAboutY % 360f + " about y");
    }
}

// The video player's scene content: its controls, each with a collider, the fullscreen, pause and skip buttons
// along the top and the slider below; the pause button's image, whose sprite turns between pause and play.
using UnityEngine;

public static partial class Scenes
{
    static void VideoPlayer(GameObject root)
    {
        Transform controls = root.transform.Find("m_Controls");
        Touchable(controls.Find("m_FullscreenButton/m_Button"), 0f, 250f, 100f, 100f);
        Touchable(controls.Find("m_SkipButton/m_Button"), 350f, 250f, 100f, 100f);
        Touchable(controls.Find("m_PauseButton/m_Button"), -350f, 250f, 100f, 100f).gameObject.AddComponent<UnityEngine.UI.Image>();
        Touchable(controls.Find("m_VideoSlider/m_Slider"), 0f, -250f, 100f, 100f);
    }
}

// The main menu scene's content: the two player icons' anchors (hidden off screen, shown either side of the
// centre), the icons resting at their shown places (the intro brings them in from the hidden ones) and the corner
// buttons, each with its collider. A release build's menu holds no debug button (DisplayDebugButtons): the forced
// card upgrade is not there.
using UnityEngine;

public static partial class Scenes
{
    static void MainMenu(GameObject root)
    {
        var view = root.GetComponent<MainMenuView>();
        root.transform.Find("m_PlayerOneHiddenAnchor").position = new Vector3(-700f, -40f, 0f);
        root.transform.Find("m_PlayerTwoHiddenAnchor").position = new Vector3(700f, -40f, 0f);
        root.transform.Find("m_PlayerOneShownAnchor").position = new Vector3(-220f, -40f, 0f);
        root.transform.Find("m_PlayerTwoShownAnchor").position = new Vector3(220f, -40f, 0f);
        Touchable(view, "m_OnePlayerButton", -220f, -40f, 320f, 320f);
        Touchable(view, "m_TwoPlayerButton", 220f, -40f, 320f, 320f);
        Touchable(view, "m_SettingsButton", -450f, 320f, 100f, 100f);
        Touchable(view, "m_StoreButton", 450f, 320f, 100f, 100f);
        Touchable(view, "m_CardsCollectionButton", -430f, -300f, 140f, 140f);
        Object.DestroyImmediate(((Component)Get(view, "m_ForceCardUpgradeButton")).gameObject);
        Set(view, "m_ForceCardUpgradeButton", null);
    }
}

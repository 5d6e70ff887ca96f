using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The menus as the player reaches them from the start: main menu, popups, character and track select.
public class MenuTests : EngineTest
{
    static FlowManager Flow { get { return FlowManager.Instance; } }

    // The boot scene holds the flow's launcher; the boot runs through the splash to the main menu.
    static MainMenuView StartToMainMenu()
    {
        EngineHost.Boot("Boot", () => new GameObject("FlowLauncher").AddComponent<FlowLauncher>());
        for (int i = 0; i < 40 && (Flow.CurrentView == null || Flow.CurrentView.Key != "MAIN_MENU"); i++)
        {
            EngineHost.Wait(0.5f);
        }
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        return Object.FindObjectOfType<MainMenuView>();
    }

    // A tap on a button of a filled scene: the handlers it is wired to, as its collider would carry the finger.
    static void Press(Component root, string name)
    {
        var button = root.GetComponentsInChildren<UIButton>(true).First(b => b.name == name);
        button.OnButtonDown();
        button.OnButtonUp();
        button.OnButtonFire();
    }

    [Fact]
    public void MainMenuIntroThenItsButtonsOpenTheirViewsAndALockedTwoPlayerOpensItsPopup()
    {
        var menu = StartToMainMenu();
        var onePlayer = menu.transform.Find("m_PlayerOneHiddenAnchor/m_OnePlayerButton");
        Vector3 shown = menu.transform.Find("m_PlayerOneShownAnchor").position;

        // The intro: the icons clash (sparks) and settle at their shown anchors. A first run has a free card to
        // flip, so the card collection's hint plays its stars.
        EngineHost.Wait(2.5f);
        Assert.True(menu.transform.Find("m_ClashSparks").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(shown.x, onePlayer.position.x, 2);
        Assert.False(ApplicationServices.Instance.GameStatusService.PlayMainMenuIntroAnimation);
        Assert.True(menu.transform.Find("m_CardCollectionHint/m_StarParticles").GetComponent<ParticleSystem>().isPlaying);

        // Two players is locked until a train is bought: its popup opens over the menu; Close returns to it.
        Press(menu, "m_TwoPlayerButton");
        EngineHost.Frames(3);
        Assert.Equal("TWO_PLAYER_LOCKED_POPUP", Flow.CurrentView.Key);
        Press(Object.FindObjectOfType<TwoPlayersLockedPopupView>(), "m_CloseButton");
        EngineHost.Frames(3);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);

        // Store from the popup closes it and opens the store.
        Press(menu, "m_TwoPlayerButton");
        EngineHost.Frames(3);
        Press(Object.FindObjectOfType<TwoPlayersLockedPopupView>(), "m_StoreButton");
        EngineHost.Wait(1f);
        Assert.Equal("STORE", Flow.CurrentView.Key);
    }

    [Theory]
    [InlineData("m_OnePlayerButton", "PLAYER_SELECTION")]
    [InlineData("m_CardsCollectionButton", "CARD_COLLECTION")]
    [InlineData("m_SettingsButton", "SETTINGS")]
    public void MainMenuButtonsSlideTheIconsOutAndOpenTheirView(string button, string view)
    {
        var menu = StartToMainMenu();
        EngineHost.Wait(2.5f);
        Press(menu, button);
        EngineHost.Wait(0.3f);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        EngineHost.Wait(1f);
        Assert.Equal(view, Flow.CurrentView.Key);
    }
}

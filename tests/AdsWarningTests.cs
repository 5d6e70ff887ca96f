using System;
using System.Reflection;
using Landano.Advertisements;
using Landano.Advertisements.AdConfig;
using Landano.Advertisements.Configurations;
using Landano.Advertisements.Services;
using Landano.Advertisements.Views;
using UnityEngine;
using Xunit;

// The advertisement warning view of the game's flow, and the age gate it opens when the warning is due.
public class AdsWarningTests : EngineTest
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    static FlowManager Flow { get { return FlowManager.Instance; } }

    public AdsWarningTests()
    {
    }

    // The remote configuration: the warning on, answered by an age gate.
    static void WarningDue()
    {
        typeof(AdvertisementHelperConfiguration).GetField("m_AdvertisementWarningEnabled", Private).SetValue(AdvertisementHelper.Configuration, true);
        typeof(AdvertisementHelperConfiguration).GetField("m_WarningViewAction", Private).SetValue(AdvertisementHelper.Configuration, AdvertisementAdConfig.eWarningViewAction.AGE_GATE);
    }

    static void OpenWarning()
    {
        Flow.Launch("XML/Flow", "ADVERTISEMENT_WARNING", false);
        EngineHost.Frames(3);
    }

    [Fact]
    public void WarningWhenDueOpensTheAgeGateWhichPassesAnAdultToTheMainMenuOtherwiseItMovesOnAtOnce()
    {
        bool passed = false;
        AdvertisementWarningView.OnDidPassAdWarningView += () => passed = true;

        // Not due: straight on to the main menu.
        OpenWarning();
        Assert.True(passed);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        Assert.Equal("ADVERTISEMENT_WARNING", Flow.CurrentView.FromViewKey);

        // Due, with no birth year known: the age gate pops up over the warning and asks for it; it closes with the
        // adult's answer, which the warning saves before moving on.
        passed = false;
        WarningDue();
        OpenWarning();
        Assert.False(passed);
        Assert.Equal("AGE_GATE", Flow.CurrentView.Key);
        AdsTests.AnswerBirthYear(UnityEngine.Object.FindObjectOfType<TelraTia.AgeGates.Legacy.Views.BirthYearAgeGateView>(), 1980);
        EngineHost.Frames(5);
        Assert.True(passed);
        Assert.True(SaveManager.Instance.Load(AdvertisementWarningView.PASSED_AGEGATE_KEY, false));
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
        Assert.False(EngineHost.QuitRequested);

        // Due again, the birth year the gate saved is known: no gate again.
        passed = false;
        OpenWarning();
        Assert.True(passed);
        Assert.Equal("MAIN_MENU", Flow.CurrentView.Key);
    }
}

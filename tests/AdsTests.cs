using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Landano.Advertisements;
using Landano.Advertisements.AdConfig;
using Landano.Advertisements.Configurations;
using Landano.Advertisements.Services;
using Landano.Advertisements.Swrve;
using Landano.Advertisements.Utilities;
using Landano.Advertisements.Views;
using Landano.Chartboost;
using TelraTia.StoreFront;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The intro view as a scene holds it: its action once the ad is done is set in the inspector.
public class TestAdvertisementIntroView : AdvertisementIntroView
{
    protected override void Awake()
    {
        base.Awake();
        typeof(AdvertisementIntroView).GetField("m_ActionKey", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, "GO_TO_MAIN_MENU");
    }
}

public class AdsTests : EngineTest
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    readonly List<string> m_Heard = new List<string>();
    readonly StringWriter m_Log = new StringWriter();
    readonly TextWriter m_Out = Console.Out;

    public AdsTests()
    {
        Console.SetOut(m_Log);
    }

    public override void Dispose()
    {
        Console.SetOut(m_Out);
        base.Dispose();
    }

    // The start of the ad system, as ApplicationServices.Init does it.
    void StartAds()
    {
        CBWrapper.Load();
        SwrveWrapper.Load();
        AdvertisementHelper.Initialize();
        AdvertisementHelper.OnAdSuccess += () => m_Heard.Add("success");
        AdvertisementHelper.OnAdFailure += () => m_Heard.Add("failure");
        AdvertisementHelper.OnAdResult += () => m_Heard.Add("result");
        AdvertisementStatusHandler.RegisterAdvertisementCallbacks(service => m_Heard.Add(service.AdvertisementStatus.ToString()));
    }

    static void Launch(string view)
    {
        FlowManager.Instance.Initialize("XML/AdsTestFlow", view);
        FlowManager.Instance.Launch();
        EngineHost.Frames(3);
    }

    static void BecomePaidUser()
    {
        UnityPurchasing.ApproveNextPurchaseForTests();
        StoreFrontUnityIAPUtility.Instance.Purchase("DaringDocksPack");
    }

    [Fact]
    public void InterstitialReachesTheBlankAdServiceWhichPausesTheGameThenClosesTheAd()
    {
        Launch("HOME");
        StartAds();
        Assert.True(LandanoInternetReachability.Instance.IsInternetReachable, "the ad gates need a network");

        AdvertisementHelper.ShowInterstitial("Launch");
        bool paused = false;
        for (int i = 0; i < 10 && !m_Heard.Contains("result"); i++)
        {
            EngineHost.Frame();
            paused |= PauseManager.Instance.IsPaused && !TouchManager.Instance.IsHandlingTouches;
        }

        Assert.True(paused);
        Assert.False(PauseManager.Instance.IsPaused);
        Assert.True(TouchManager.Instance.IsHandlingTouches);
        Assert.Equal(new[] { "AD_DISPLAY_REQUESTED", "AD_DISPLAYED", "AD_DISMISSED", "AD_CLOSED_BY_USER", "success", "result" }, m_Heard);
        Assert.Contains("ADIMPRESSION.OVERLAY.Launch.CHARTBOOST", m_Log.ToString());

        m_Heard.Clear();
        AdvertisementHelper.ShowInterstitial("Parent");
        Assert.Equal(new[] { "failure", "result" }, m_Heard);
    }

    [Fact]
    public void PaidUserGetsNoAdsAndNoRemoveAdsBanner()
    {
        Launch("HOME");
        var banner = new GameObject("RemoveAdsBanner");
        banner.AddComponent<AdRemoval>();
        Assert.True(banner.activeSelf);

        BecomePaidUser();
        StartAds();
        AdvertisementHelper.ShowInterstitial("Launch");
        EngineHost.Frames(5);

        Assert.Equal(new[] { "AD_DISPLAY_REQUESTED", "failure", "result" }, m_Heard);
        Assert.DoesNotContain("ADIMPRESSION", m_Log.ToString());
        Assert.False(banner.activeSelf);
    }

    [Fact]
    public void RewardedVideoIsPreloadedThenWatchedForItsReward()
    {
        Launch("HOME");
        StartAds();
        var reward = new Hashtable { { "Id", "Reward" }, { "Type", "Reward" }, { "Location", new ArrayList { "Reward" } } };
        typeof(AdWrapperConfiguration).GetField("m_Locations", Private)
            .SetValue(AdvertisementHelper.GetAdWrapper<CBWrapper>().Configuration, new[] { AdEntry.FromHashtable(reward) });
        AdvertisementHelper.OnPreloadResult += (success, location) => m_Heard.Add("preloaded " + success + " " + location);
        AdvertisementHelper.OnAdRewardResult += (result, info) => m_Heard.Add(result + " " + info.Amount);

        AdvertisementHelper.PreLoadInterstitial("Reward");
        EngineHost.Frames(5);
        Assert.Contains("preloaded True Reward", m_Heard);
        Assert.True(AdvertisementHelper.IsRewardPreloaded);

        m_Heard.Clear();
        AdvertisementHelper.ShowInterstitial("Reward", 5);
        EngineHost.Frames(5);
        Assert.Contains("REWARD_SUCCESS 5", m_Heard);
        Assert.Equal("result", m_Heard[m_Heard.Count - 1]);
        Assert.Contains("success", m_Heard);
    }

    [Fact]
    public void IntroViewShowsItsAdThenMovesOn()
    {
        StartAds();
        Launch("INTRO");
        EngineHost.Frames(10);

        Assert.Contains("success", m_Heard);
        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentView.Key);
    }

    [Fact]
    public void IntroViewWithoutAdsMovesOnAtOnce()
    {
        BecomePaidUser();
        StartAds();
        Launch("INTRO");

        Assert.DoesNotContain("success", m_Heard);
        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentView.Key);
    }

    internal static void AnswerBirthYear(TelraTia.AgeGates.Legacy.Views.BirthYearAgeGateView gate, int year)
    {
        foreach (char digit in year.ToString())
        {
            var key = new GameObject("Key" + digit).AddComponent<UIButton>();
            key.transform.SetParent(gate.transform);
            key.m_ActionKey = digit.ToString();
            key.RegisterObserver(gate);
            key.OnButtonFire();
        }
    }

    static AdvertisementAgeGate OpenAgeGateWithTheWarningDue()
    {
        // The remote configuration turns the advertisement warning on.
        typeof(AdvertisementHelperConfiguration).GetField("m_AdvertisementWarningEnabled", Private).SetValue(AdvertisementHelper.Configuration, true);
        Launch("AGE_GATE");
        return UnityEngine.Object.FindObjectOfType<AdvertisementAgeGate>();
    }

    [Fact]
    public void AgeGateQuitsOnAFailedBirthYear()
    {
        StartAds();
        AdvertisementAgeGate gate = OpenAgeGateWithTheWarningDue();
        Assert.Equal("AGE_GATE", FlowManager.Instance.CurrentView.Key);

        AnswerBirthYear(gate, DateTime.Now.Year - 5);

        Assert.True(EngineHost.QuitRequested);
        Assert.False(SaveManager.Instance.Load("PASSED_ADVERTISEMENT_AGEGATE", true));
    }

    [Fact]
    public void AgeGatePassesAnAdultToTheMainMenu()
    {
        StartAds();
        AdvertisementAgeGate gate = OpenAgeGateWithTheWarningDue();

        AnswerBirthYear(gate, 1980);
        EngineHost.Frames(3);

        Assert.False(EngineHost.QuitRequested);
        Assert.True(SaveManager.Instance.Load("PASSED_ADVERTISEMENT_AGEGATE", false));
        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentView.Key);
    }

    [Fact]
    public void AgeGateLetsAPaidUserThrough()
    {
        BecomePaidUser();
        StartAds();
        OpenAgeGateWithTheWarningDue();
        EngineHost.Frames(3);

        Assert.Equal("MAIN_MENU", FlowManager.Instance.CurrentView.Key);
    }
}

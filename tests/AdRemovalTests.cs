using System;
using Landano.Advertisements;
using Landano.Advertisements.Services;
using Landano.Advertisements.Swrve;
using Landano.Advertisements.Utilities;
using Landano.Chartboost;
using TelraTia.NorneFen.Views.ViewComponents;
using TelraTia.StoreFront;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The remove-ads text and banner and the settings' advertisements section, before and after the user pays.
public class AdRemovalTests : EngineTest
{
    GameObject m_Banner;
    LocalizedText m_Text;
    AdvertisementsSectionViewComponent m_Section;

    public AdRemovalTests()
    {
    }

    public override void Dispose()
    {
        SceneManager.sceneLoaded -= LayOutHomeScene;
        base.Dispose();
    }

    // What the home scene holds: the remove-ads banner with its text, and the advertisements section of its settings.
    void LayOutHomeScene(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "TestHomeView")
        {
            return;
        }
        var view = scene.GetRootGameObjects()[0].transform;

        m_Banner = new GameObject("RemoveAdsBanner");
        m_Banner.SetActive(false);
        m_Banner.transform.SetParent(view);
        m_Banner.AddComponent<AdRemoval>();
        var text = new GameObject("RemoveAdsText");
        text.transform.SetParent(m_Banner.transform);
        m_Text = text.AddComponent<LocalizedText>();
        text.AddComponent<AdStoreText>().m_ManageLocalizationKey = true;
        m_Banner.SetActive(true);

        m_Section = Object.Instantiate(Resources.Load<AdvertisementsSectionViewComponent>("AdvertisementsSection"), view);
    }

    static bool SectionShown(AdvertisementsSectionViewComponent section)
    {
        return section.transform.Find("m_SectionContainer").gameObject.activeSelf;
    }

    [Fact]
    public void RemoveAdsBannerShowsUntilTheUserPaysThenTheAdvertisementsSectionShows()
    {
        // The ad system runs, as ApplicationServices.Init starts it.
        CBWrapper.Load();
        SwrveWrapper.Load();
        AdvertisementHelper.Initialize();
        SceneManager.sceneLoaded += LayOutHomeScene;
        FlowManager.Instance.Initialize("XML/TestFlow", "HOME");
        FlowManager.Instance.Launch();
        EngineHost.Frames(3);

        // Unpaid: the banner shows; with no rewarded ads configured the player may toggle ads off, and its text says so.
        // The settings have no advertisements section.
        Assert.False(AdStoreInfo.IsPaidUser());
        Assert.True(m_Banner.activeInHierarchy);
        Assert.Equal("ADVERTISEMENT_TOGGLE_REMOVES_ADS", m_Text.m_LocalizedKey);
        Assert.False(SectionShown(m_Section));

        // A real purchase through the store.
        UnityPurchasing.ApproveNextPurchaseForTests();
        StoreFrontUnityIAPUtility.Instance.Purchase("DaringDocksPack");
        Assert.True(AdStoreInfo.IsPaidUser());

        // The banner goes at its next update; the section shows once its view has the focus again.
        EngineHost.Frames(1);
        Assert.False(m_Banner.activeSelf);
        Assert.False(SectionShown(m_Section));
        Assert.True(FlowManager.Instance.TriggerAction("GO_TO_POPUP"));
        EngineHost.Frames(3);
        Assert.True(FlowManager.Instance.TriggerAction("CLOSE"));
        EngineHost.Frames(3);
        Assert.Equal("HOME", FlowManager.Instance.CurrentView.Key);
        Assert.True(SectionShown(m_Section));
    }
}

/*
 * Holds the application-wide services as inspector references and exposes them, plus debug and
 * feature toggles, through a static Instance. Init makes the first instance the singleton that
 * survives scene loads and destroys any later copy. It then initializes every service in list
 * order, loads the A/B configuration, starts the ad wrappers and optionally unlocks store
 * products. OnDestroy cleans up the services in the same order.
 */
using System.Collections.Generic;
using UnityEngine;
using Landano.Advertisements;

public class ApplicationServices : MonoBehaviour
{
	#region Fields
	/// <summary>
	/// Stays null until Init runs, so callers can check IsInstanceNull first.
	/// </summary>
	protected static ApplicationServices m_Instance = null;

	[SerializeField]
	private CharactersService m_CharactersService;

    [SerializeField]
    private RivalDataService m_RivalDataService;

	[SerializeField]
	private AIDifficultyService m_AIDifficultyService;

	[SerializeField]
	private GameStatusService m_GameStatusService;

	[SerializeField]
	private LoadingScreenService m_LoadingScreenService;

	[SerializeField]
	private TierService m_TierService;

	[SerializeField]
	private AudioService m_AudioService;

	[SerializeField]
	private TrainResourcesService m_TrainResourcesService;

	/// <summary>
	/// Filled in Init in a fixed order, which sets the order of both Init and CleanUp.
	/// </summary>
	protected List<GGTService> m_Services = new List<GGTService>();
	#endregion 

	#region Debug
	/// <summary>
	/// Inspector toggles, read only through the getters below; ChartBoostEnabled also decides
	/// whether the end-race interstitial is shown.
	/// </summary>
	[Header("Game Debugs")]
	[SerializeField]
	private bool m_UnlockAll;
	[SerializeField]
	private bool m_ShowCustomDebugButtons;
	[SerializeField]
	private bool m_ShowAiDebug;
	[SerializeField]
	private bool m_VideoRecordingMode;
	[SerializeField]
	private bool m_HideTrainVisuals;
	[SerializeField]
	private bool m_HidePlayerControls;
	[SerializeField]
	private bool m_VideoCycleCamSetup;
	[SerializeField]
	private bool m_DisableTrackRandomization;
	[SerializeField]
	private bool m_ForceReversedTracksWhenPossible;
	[SerializeField]
	private bool m_ShowStoreButton = true;

	[SerializeField]
	private bool m_ChartBoostEnabled = true;

	[SerializeField]
	private bool m_RateThisAppEnabled = true;

	#endregion

	#region Getters/Setters
	public static ApplicationServices Instance
	{
		get
		{
			return m_Instance;
		}
	}

	public static bool IsInstanceNull
	{
		get
		{
			return m_Instance == null;
		}
	}

	public CharactersService CharactersService
	{
		get
		{
			return m_CharactersService;
		}
	}

    public RivalDataService RivalDataService
    {
        get
        {
            return m_RivalDataService;
        }
    }

	public AIDifficultyService AIDifficultyService
	{
		get
		{
			return m_AIDifficultyService;
		}
	}

	public GameStatusService GameStatusService
	{
		get
		{
			return m_GameStatusService;
		}
	}

	public LoadingScreenService LoadingScreenService
	{
		get
		{
			return m_LoadingScreenService;
		}
	}

	public TierService TierService
	{
		get
		{
			return m_TierService;
		}
	}

	public AudioService AudioService
	{
		get
		{
			return m_AudioService;
		}
	}

	public TrainResourcesService TrainResourcesService
	{
		get
		{
			return m_TrainResourcesService;
		}
	}

	public bool ShowCustomButtons
	{
		get
		{
			return m_ShowCustomDebugButtons;
		}
	}

	public bool ShowStoreButton
	{
		get
		{
			return m_ShowStoreButton;
		}
	}

	public bool ShowAiDebug
	{
		get
		{
			return m_ShowAiDebug;
		}
	}

	public bool VideoRecordingMode
	{
		get
		{
			return m_VideoRecordingMode;
		}
	}

	public bool HideTrainVisuals
	{
		get
		{
			return m_HideTrainVisuals;
		}
	}

	public bool HidePlayerControls
	{
		get
		{
			return m_HidePlayerControls;
		}
	}

	public bool VideoCycleCamSetup
	{
		get
		{
			return m_VideoCycleCamSetup;
		}
	}

	public bool ChartBoostEnabled
	{
		get
		{
			return m_ChartBoostEnabled;
		}
	}

	public bool RateThisAppEnabled
	{
		get
		{
			return m_RateThisAppEnabled;
		}
	}

	public bool DisableTrackRandomization
	{
		get
		{
			return m_DisableTrackRandomization;
		}
	}

	public bool ForceReversedTracksWhenPossible
	{
		get
		{
			return m_ForceReversedTracksWhenPossible;
		}
	}
	#endregion

	#region Methods
	private void CreateInstance()
	{
		//default applicationServices's instance to current instance
		//if it is null(this first ApplicationServices is loaded via unity scene)
		if (m_Instance == null)
		{
			//set this instance to this component
			m_Instance = this;
			//prevent this component from being destroyed on load
			DontDestroyOnLoad(m_Instance.gameObject);
		}
		//otherwise(this ApplicationServices is loaded via unity scene and the applicationServices was already loaded)
		else
		{
			//destroy this
			Destroy(gameObject);
		}
	}

	private void OnDestroy()
	{
		// A duplicate destroyed by CreateInstance never filled its service list, so its cleanup
		// touches no services.
		CleanUp();
	}

	public void Init()
	{
		CreateInstance();
		// A duplicate stops here, before it initializes any service.
		if (m_Instance != this)
		{
			return;
		}
		m_Services.Clear();
		m_Services.Add(m_CharactersService);
        m_Services.Add(m_RivalDataService);
		m_Services.Add(m_AIDifficultyService);
		m_Services.Add(m_GameStatusService);
		m_Services.Add(m_LoadingScreenService);
		m_Services.Add(m_TierService);
		m_Services.Add(m_AudioService);
		m_Services.Add(m_TrainResourcesService);

		// Services are initialized one by one in list order, so a service's Init runs after those
		// listed before it.
		for (int i = 0; i < m_Services.Count; ++i)
		{
			m_Services[i].Init();
		}

		// Load the A/B test configuration: trials, two-player lock and progression block
		_ = ABTestConfiguration.Instance;

		// Start the advertisement system: the ad services register with the AdvertisementHelper
		Landano.Chartboost.CBWrapper.Load();
		Landano.Advertisements.Swrve.SwrveWrapper.Load();
		// The Chartboost and Swrve wrappers are loaded before the helper is initialized.
		AdvertisementHelper.Initialize();

		// Unlock store items
		if (m_UnlockAll)
		{
			GenericFunctions.UnlockAllStoreProducts();
		}
	}

	protected void CleanUp()
	{
		if (m_Services != null)
		{
			for (int i = 0; i < m_Services.Count; ++i)
			{
				m_Services[i].CleanUp();
			}
		}
	}
	#endregion
}

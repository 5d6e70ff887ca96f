/*
 * Creates and drives a train's visual effects. Init stores the train visual and controller, and
 * when a controller is given it loads and instantiates a boost effect prefab from Resources. It
 * also registers the serialized effect list by type and looks up the boost sound. Callers then
 * start and cancel effects by type and start or stop the boost, which plays sounds and raises
 * m_OnBoostVfxStarted. Position setup, pause, resume, reset and end-of-race are forwarded to the
 * effects. CleanUp, also run from OnDestroy, releases the boost effect and the references.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Controller that handles all instantialization and activation of the VFX effects for a train
/// </summary>
public class TrainVFXController : MonoBehaviour
{
    /// <summary>
    /// Resources paths of boost effect prefabs; a boost type without an entry gets no boost effect.
    /// </summary>
    private static readonly Dictionary<GameEnums.eBoostTypes, string> BOOST_TO_TRAIN_VFX_PREFAB = new Dictionary<GameEnums.eBoostTypes, string>
    {
        { GameEnums.eBoostTypes.SHOOTING_STAR, "Prefabs/Trains/Boosts/ShootingStarVFX_V2" },
        { GameEnums.eBoostTypes.WHIRLY_WIND, "Prefabs/Trains/Boosts/WhirlyWindVFX" },
        { GameEnums.eBoostTypes.THUNDER_DRIVE, "Prefabs/Trains/Boosts/ThunderDriveVFX" },
        { GameEnums.eBoostTypes.WHEELIE_SURF, "Prefabs/Trains/Boosts/WaterBoostVFX" },
        { GameEnums.eBoostTypes.FLASH_FIRE, "Prefabs/Trains/Boosts/FireBoostVFX" },
    };

    public enum eTrainVFX
    {
        NONE = 0,
        SPEED_LINES = 2,
        SPARKLES_TRAIL = 3,
        JUMP_LANDING = 4,
        CHIMNEY_SMOKE = 5,
        TILT = 6
    }

	/// <summary>
	/// Effects left running by SetToEndRaceState; every other registered effect is stopped.
	/// </summary>
	protected readonly List<eTrainVFX> VALID_VFX_AT_END_RACE_STATE = new List<eTrainVFX>()
    {
        eTrainVFX.CHIMNEY_SMOKE,
    };

    /// <summary>
    /// When not NONE, this is used instead of the boost type mapped from the train ID.
    /// </summary>
    [SerializeField]
    protected GameEnums.eBoostTypes m_OverrideBoostType = GameEnums.eBoostTypes.NONE;
    [SerializeField]
    protected List<TrainVFX> m_TrainVFXList;

	/// <summary>
	/// Null when no boost applies to this train or its prefab did not load; every method checks it
	/// before use.
	/// </summary>
	protected TrainBoostVFX m_CurrentBoostVFX;
	public TrainBoostVFX CurrentBoostVFX { get { return m_CurrentBoostVFX; } }

    /// <summary>
    /// Built in Init from m_TrainVFXList; lookups by type find nothing before then.
    /// </summary>
    private Dictionary<eTrainVFX, TrainVFX> m_TrainVFXDictionary;

    private TrainVisual m_TrainVisual;
    private TrainController m_TrainController;
    /// <summary>
    /// Loaded in Init from the boost type's sound entry; stays null if that type has none.
    /// </summary>
    private AudioClip m_BoostAudioClip;

    public GameEnums.eBoostTypes OverrideBoostType
    {
        get
        {
            return m_OverrideBoostType;
        }
        set
        {
            m_OverrideBoostType = value;
        }
    }

    protected void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// Raised by PlayBoostAnimation right after the boost effect starts, with that effect as
    /// argument; CleanUp drops all subscribers.
    /// </summary>
    public Action<TrainBoostVFX> m_OnBoostVfxStarted = null;

    /// <summary>
    /// Initialize references
    /// </summary>
    public void Init(TrainVisual trainVisual, TrainController trainController = null)
    {
        // Both references are stored first because InstantiateBoostVFX reads the train ID from
        // m_TrainVisual and passes both to the new effect.
        m_TrainVisual = trainVisual;
        m_TrainController = trainController;

        if (trainController != null)
        {
            InstantiateBoostVFX();
        }

        m_TrainVFXDictionary = new Dictionary<eTrainVFX, TrainVFX>(m_TrainVFXList.Count);

        for (int i = 0; i < m_TrainVFXList.Count; i++)
        {
            // Every listed effect is initialized, even one whose type is a duplicate; only the
            // first of each type is reachable by type afterwards.
            m_TrainVFXList[i].Init(m_TrainVisual, m_TrainController);

            if (m_TrainVFXDictionary.ContainsKey(m_TrainVFXList[i].Type))
            {
                Debug.LogErrorFormat("[TrainVFXController Error] Duplicate Key {0} for Train VFX Dictionary", m_TrainVFXList[i].Type);
                continue;
            }
            m_TrainVFXDictionary.Add(m_TrainVFXList[i].Type, m_TrainVFXList[i]);
        }

        // Runs after the boost effect is created, so a train without one never gets a boost clip.
        if (m_CurrentBoostVFX != null && GameConstants.BOOST_TYPE_SFX.ContainsKey(m_CurrentBoostVFX.BoostType))
        {
            m_BoostAudioClip = AudioManager.Instance.GetSFXClip(GameConstants.BOOST_TYPE_SFX[m_CurrentBoostVFX.BoostType]);
        }
    }

    /// <summary>
    /// Went the train reaches its absolute boosting position, this is called to sync things that require that info
    /// </summary>
    public void OnTrainPositionInitialized()
    {
        if (m_CurrentBoostVFX != null)
        {
            m_CurrentBoostVFX.InitPosition();
        }

        for (int i = 0; i < m_TrainVFXList.Count; i++)
        {
            m_TrainVFXList[i].InitPosition();
        }

        // Chimney smoke is skipped on devices whose tier for the optional-VFX feature is LOW.
        if (ApplicationServices.Instance.TierService.GetTierForFeature(TierService.eFeatureID.OPTIONAL_VFX) != TierService.eDeviceTier.LOW)
        {
            PlayTrainVFX(eTrainVFX.CHIMNEY_SMOKE, -1f);
        }
    }

    /// <summary>
    /// Called when no longer needed, return all loaded prefab to the Pool
    /// </summary>
    public void CleanUp()
    {
        // The boost effect is cleaned and dropped first, then the listed effects; chimney smoke is
        // cancelled last through the dictionary, which CleanUp leaves in place.
        m_TrainVisual = null;

		m_OnBoostVfxStarted = null;

		if (m_CurrentBoostVFX != null)
		{
			m_CurrentBoostVFX.CleanUp();
			m_CurrentBoostVFX = null;
		}

        for (int i = 0; i < m_TrainVFXList.Count; i++)
        {
            m_TrainVFXList[i].CleanUp();
        }

        CancelTrainVFX(eTrainVFX.CHIMNEY_SMOKE);
    }

	public void Reset()
	{
		if (m_CurrentBoostVFX != null)
		{
			m_CurrentBoostVFX.Reset();
		}

		for (int i = 0; i < m_TrainVFXList.Count; i++)
		{
			m_TrainVFXList[i].Reset();
		}
	}

    /// <summary>
    /// Start the boost VFX routine
    /// </summary>
    public void PlayBoostAnimation(float boostDuration)
    {
		if (m_CurrentBoostVFX != null)
		{
			m_CurrentBoostVFX.StartVFX(boostDuration);

            // Random.value lies in [0, 1], so the whistle plays on about half of the boosts.
            if (m_TrainVisual != null && m_TrainVisual.TrainSFXWhistle != null && UnityEngine.Random.value <= 0.5f)
            {
                GameSceneServices.Instance.GameSceneAudioService.Play3DSFXUnderTransform(gameObject, AudioManager.eSfxType.SFX, gameObject.transform, m_TrainVisual.TrainSFXWhistle, null);
            }

            if (m_BoostAudioClip != null)
            {
                // The human's train plays the boost clip as a plain sound; other trains play it in
                // 3D at this object's transform.
                if (m_TrainController.IsHuman)
                {
                    AudioManager.Instance.PlaySFX(m_BoostAudioClip);
                }
                else
                {
                    GameSceneServices.Instance.GameSceneAudioService.Play3DSFXUnderTransform(gameObject, AudioManager.eSfxType.SFX, gameObject.transform, m_BoostAudioClip, GameConstants.DEFAULT_3D_AUDIO_SOURCE_DATA);
                }
            }

            // Fired only when a boost effect exists; TrainTiltVFX uses it to stop tilting for
            // boosts that override it.
            if (m_OnBoostVfxStarted != null)
            {
                m_OnBoostVfxStarted(m_CurrentBoostVFX);
            }
		}
    }

    /// <summary>
    /// Called when the boost VFX is cancelled due to special situation or when it is finished
    /// </summary>
    public void CancelBoostAnimation()
    {
		if (m_CurrentBoostVFX != null)
		{
			m_CurrentBoostVFX.StopVFX();
		}
    }

    /// <summary>
    /// Called when the stunt animation of the boost has to be cancelled
    /// </summary>
    public void CancelStuntAnimation()
    {
        if (m_CurrentBoostVFX != null)
        {
            m_CurrentBoostVFX.CancelStuntAnimation();
        }
    }

    /// <summary>
    /// Start playing a train VFX
    /// </summary>
    /// <param name="trainVFX">The type of VFX</param>
    public void PlayTrainVFX(eTrainVFX trainVFX, float duration)
    {
        TrainVFX vfx = null;

        // Unknown types and calls made before Init are ignored.
        if (m_TrainVFXDictionary != null && m_TrainVFXDictionary.TryGetValue(trainVFX, out vfx))
        {
            vfx.StartVFX(duration);
        }
    }

    /// <summary>
    /// Called when wantinng to stop a certain VFX before its duration expiring
    /// </summary>
    /// <param name="trainVFX">The type os VFX</param>
    public void CancelTrainVFX(eTrainVFX trainVFX)
    {
        TrainVFX vfx = null;

        if (m_TrainVFXDictionary != null && m_TrainVFXDictionary.TryGetValue(trainVFX, out vfx))
        {
            vfx.StopVFX();
        }
    }

	/// <summary>
	/// Stops every registered effect except those in VALID_VFX_AT_END_RACE_STATE, then stops the
	/// boost.
	/// </summary>
	public void SetToEndRaceState()
	{
        if (m_TrainVFXDictionary != null)
        {
            foreach (var kvp in m_TrainVFXDictionary)
            {
                if (!VALID_VFX_AT_END_RACE_STATE.Contains(kvp.Key))
                {
                    kvp.Value.StopVFX();
                }
            }
        }

		CancelBoostAnimation();
    }

    /// <summary>
    /// Called when the game is paused
    /// </summary>
    public void OnPause()
    {
        if (m_CurrentBoostVFX != null)
        {
            m_CurrentBoostVFX.PauseVFX();
        }

        for (int i = 0; i < m_TrainVFXList.Count; i++)
        {
            m_TrainVFXList[i].PauseVFX();
        }
    }

    /// <summary>
    /// Called when the game is resumed
    /// </summary>
    public void OnResume()
    {
        if (m_CurrentBoostVFX != null)
        {
            m_CurrentBoostVFX.ResumeVFX();
        }

        for (int i = 0; i < m_TrainVFXList.Count; i++)
        {
            m_TrainVFXList[i].ResumeVFX();
        }
    }

    /// <summary>
    /// Instantiates the boost VFX prefab
    /// </summary>
    private void InstantiateBoostVFX()
    {
        // The override wins; otherwise the train ID decides, and a train ID with no mapping
        // returns without assigning m_CurrentBoostVFX.
        GameEnums.eBoostTypes boostType = m_OverrideBoostType;

        if (boostType == GameEnums.eBoostTypes.NONE)
        {
            if (!GameConstants.TRAIN_IDS_TO_BOOST_TYPE.TryGetValue(m_TrainVisual.TrainID, out boostType))
            {
                return;
            }
        }

        string boostPrefabUrl;
        if (!BOOST_TO_TRAIN_VFX_PREFAB.TryGetValue(boostType, out boostPrefabUrl))
        {
            return;
        }

        // Resources.Load returns null when no asset of that type is at the path, and then no boost
        // effect is created.
        TrainBoostVFX prefab = Resources.Load<TrainBoostVFX>(boostPrefabUrl);

        if (prefab != null)
        {
            // Parented under this object so it follows this object's transform.
            m_CurrentBoostVFX = GameObject.Instantiate(prefab, transform) as TrainBoostVFX;
            m_CurrentBoostVFX.Init(m_TrainVisual, m_TrainController);
        }
    }

    /// <summary>
    /// Called when you want to reinstantiate the boost vfx
    /// </summary>
    private void ResetBoostVFX()
    {
        // Destroys the current boost object and creates a new one, then reruns
        // OnTrainPositionInitialized, which also re-inits every listed effect's position and
        // starts chimney smoke again.
        if (m_CurrentBoostVFX != null)
        {
            GameObject.Destroy(m_CurrentBoostVFX.gameObject);
        }
		InstantiateBoostVFX();
        OnTrainPositionInitialized();
	}
}

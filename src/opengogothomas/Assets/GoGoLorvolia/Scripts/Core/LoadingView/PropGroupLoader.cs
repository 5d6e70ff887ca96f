/*
 * Loads a PropGroup asset from Resources asynchronously, instantiates it as a child, and reports
 * the elapsed milliseconds through m_OnPropGroupLoaded. In play mode it loads itself in Awake,
 * unless it is benchmarking; then Benchmark calls Load and waits for the callback. Load uses the
 * prop tier, device tier and game mode to decide whether to start loading at all, and the callback
 * is raised only when loading starts. While benchmarking, a load still pending after
 * LOAD_TIME_LIMIT reports false instead of true.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using TelraTia.Videos.VideoResources.Attributes.ConditionalHide;

[ExecuteInEditMode]
public class PropGroupLoader : MonoBehaviour
{
	#region Variables - Serialized

#pragma warning disable 0649
	[SerializeField,
	ConditionalShow("m_HideObjectField")]
	private string m_PropGroupPath;

	[ConditionalHide("m_HideObjectField")]
	private GameObject m_PropGroupPrefab;

	[SerializeField,
	HideInInspector]
	private bool m_HideObjectField;

	[SerializeField]
	private PropGroupController.ePropTier m_PropTier;

	[SerializeField]
	private bool m_IsBenchmarking;
#pragma warning restore 0649

	#endregion Variables - Serialized

	#region Variables - Non Serialized

	private const string RESOURCES_DIRECTORY = "Assets/Resources/";
	private const string CONDITIONAL_FIELD = "m_HideObjectField";
	private const long LOAD_TIME_LIMIT = 1000;

	private PropGroup m_PropGroup;
	private int m_loadTime;
	private Stopwatch m_Stopwatch;

	#endregion Variables - Non Serialized

	#region Variables - Accessors

	public bool HideObjectField { get { return m_HideObjectField; } }
	public PropGroup PropGroup { get { return m_PropGroup; } }
	public int LoadTime { get { return m_loadTime; } }

	#endregion Variables - Accessors

	#region Methods - Initialization

	private void Awake()
	{
		if (UnityEngine.Application.isPlaying && !m_IsBenchmarking)
		{
			Load();
		}
	}

	#endregion Methods - Initialization

	#region Methods - Private

	public Action<bool> m_OnPropGroupLoaded;

	public void Load()
	{
		// Benchmark mode keeps these defaults, HIGH tier and single player, so every tier is
		// loaded.
		TierService.eDeviceTier deviceTier = TierService.eDeviceTier.HIGH;
		bool isTwoPlayers = false;
		bool isLowDevice = false;

		if (!m_IsBenchmarking)
		{
			deviceTier = ApplicationServices.Instance.TierService.GetTierForFeature(TierService.eFeatureID.PROPS);
			isTwoPlayers = ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.TWO_PLAYERS;
			isLowDevice = deviceTier == TierService.eDeviceTier.LOW && isTwoPlayers;
		}

		if (m_PropTier == PropGroupController.ePropTier.Required)
		{
			StartCoroutine(LoadProps());
		}
		else if (m_PropTier == PropGroupController.ePropTier.Tier1)
		{
			if (!isLowDevice)
			{
				StartCoroutine(LoadProps());
			}
		}
		else if (m_PropTier == PropGroupController.ePropTier.Tier2)
		{
			// && binds tighter than ||, so MID loads Tier2 only for one player and HIGH always
			// loads it. For example, a MID single-player game loads Required, Tier1 and Tier2 but
			// not Tier3, while a LOW two-player game loads only Required.
			if (deviceTier == TierService.eDeviceTier.MID && !isTwoPlayers || deviceTier == TierService.eDeviceTier.HIGH)
			{
				StartCoroutine(LoadProps());
			}
		}
		else if (m_PropTier == PropGroupController.ePropTier.Tier3)
		{
			if (deviceTier == TierService.eDeviceTier.HIGH && !isTwoPlayers)
			{
				StartCoroutine(LoadProps());
			}
		}
	}

	private IEnumerator LoadProps()
	{
		// Nothing happens if a group is already loaded or no path is set, and in that case no
		// callback is raised.
		if (m_PropGroup == null && !String.IsNullOrEmpty(m_PropGroupPath))
		{
			m_Stopwatch = new Stopwatch();
			m_Stopwatch.Start();

			var request = Resources.LoadAsync<PropGroup>(m_PropGroupPath);
			request.completed += OnLoadAsyncCompleted;

			if (m_IsBenchmarking)
			{
				while (!request.isDone && m_Stopwatch.ElapsedMilliseconds < LOAD_TIME_LIMIT)
				{
					yield return null;
				}

				// On timeout the completion handler is detached, so a request that finishes late
				// neither instantiates the group nor reports a second result.
				if (m_Stopwatch.ElapsedMilliseconds >= LOAD_TIME_LIMIT)
				{
					request.completed -= OnLoadAsyncCompleted;
					m_Stopwatch.Stop();
					m_loadTime = (int)m_Stopwatch.ElapsedMilliseconds;
					m_OnPropGroupLoaded?.Invoke(false);
					yield break;
				}
				else
				{
					yield break;
				}
			}
		}
	}

	private void OnLoadAsyncCompleted(AsyncOperation aOp)
	{
		var request = aOp as ResourceRequest;

		if (request.asset != null)
		{
			// The asset is cloned and parented under this loader. A null asset skips this step but
			// still reports success.
			m_PropGroup = Instantiate(request.asset) as PropGroup;
			m_PropGroup.transform.SetParent(transform);
		}

		m_Stopwatch.Stop();
		m_loadTime = (int)m_Stopwatch.ElapsedMilliseconds;
		m_OnPropGroupLoaded?.Invoke(true);
	}

	#endregion Methods - Private
}

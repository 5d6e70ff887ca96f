using System;
using System.Net.NetworkInformation;
using UnityEngine;

/// <summary>
/// Whether the device can reach the internet, from the state of its network connections, checked
/// once a second. Registered callbacks hear each change.
/// </summary>
public class LandanoInternetReachability : SingletonComponent<LandanoInternetReachability>
{
	#region Constants

	private const float CHECK_INTERVAL = 1f;

	#endregion

	#region Members

	private bool m_IsInternetReachable;
	private float m_TimeSinceLastCheck;

	private event Action<bool> m_OnReachabilityChanged;

	#endregion

	#region Properties

	public bool IsInternetReachable
	{
		get { return m_IsInternetReachable; }
	}

	#endregion

	#region Unity Interface

	protected override void Initialize()
	{
		base.Initialize();

		m_IsInternetReachable = CheckInternetReachable();
	}

	private void Update()
	{
		m_TimeSinceLastCheck += Time.unscaledDeltaTime;
		if (m_TimeSinceLastCheck < CHECK_INTERVAL)
		{
			return;
		}
		m_TimeSinceLastCheck = 0f;

		bool isReachable = CheckInternetReachable();
		if (isReachable != m_IsInternetReachable)
		{
			m_IsInternetReachable = isReachable;
			if (m_OnReachabilityChanged != null)
			{
				m_OnReachabilityChanged(isReachable);
			}
		}
	}

	#endregion

	#region Methods

	public void RegisterCallback(Action<bool> callback)
	{
		m_OnReachabilityChanged -= callback;
		m_OnReachabilityChanged += callback;
	}

	public void UnRegisterCallback(Action<bool> callback)
	{
		m_OnReachabilityChanged -= callback;
	}

	private static bool CheckInternetReachable()
	{
		return NetworkInterface.GetIsNetworkAvailable();
	}

	#endregion
}

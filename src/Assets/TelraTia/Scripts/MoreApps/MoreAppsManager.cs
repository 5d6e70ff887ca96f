using System;
using UnityEngine;

namespace TelraTia.MoreApps
{
	/// <summary>
	/// The "more apps" cross-promotion button: a screen shows it at its location from the anchor prefab it names,
	/// and hides it when it leaves. Listeners hear when the more-apps page opens and when it is finished.
	/// </summary>
	public class MoreAppsManager : SingletonComponent<MoreAppsManager>
	{
		private GameObject m_ButtonAnchor = null;

		public event Action OnMoreAppsOpening;
		public event Action OnMoreAppsFinished;

		public void ShowMoreAppsButton(string location, string anchorPrefabPath, Action onShown = null)
		{
			HideMoreAppsButtonImmediately();

			GameObject anchorPrefab = Resources.Load<GameObject>(anchorPrefabPath);
			if (anchorPrefab != null)
			{
				m_ButtonAnchor = Instantiate(anchorPrefab);
			}

			if (onShown != null)
			{
				onShown();
			}
		}

		public void HideMoreAppsButton()
		{
			if (m_ButtonAnchor != null)
			{
				m_ButtonAnchor.SetActive(false);
			}
		}

		public void HideMoreAppsButtonImmediately(bool destroy = true)
		{
			if (m_ButtonAnchor != null)
			{
				if (destroy)
				{
					Destroy(m_ButtonAnchor);
					m_ButtonAnchor = null;
				}
				else
				{
					m_ButtonAnchor.SetActive(false);
				}
			}
		}
	}
}

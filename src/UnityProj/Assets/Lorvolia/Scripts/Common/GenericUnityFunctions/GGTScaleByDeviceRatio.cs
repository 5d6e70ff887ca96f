/*
 * In Awake, sets this object's local scale from an inspector list of per-screen-ratio entries
 * matched against GenericFunctions.ScreenRatio.
 */
using System.Collections.Generic;
using UnityEngine;

public class GGTScaleByDeviceRatio : MonoBehaviour
{
	[System.Serializable]
	protected class ScaleByRatio
	{
		public float Scale;

		public bool UseThreeVectorScale;

		public GameEnums.eScreenRatio ScreenRatio = GameEnums.eScreenRatio.iPad_4_3;

		public Vector3 ThreeVectorScale = Vector3.one;
	}

	[SerializeField]
	protected List<ScaleByRatio> m_ScaleByRatios;

	protected void Awake()
	{
		base.transform.localScale = GetRatioScale(GenericFunctions.ScreenRatio);
	}

	/// <summary>
	/// The first matching entry wins. A uniform Scale of 0.8 gives (0.8, 0.8, 0.8),
	/// ThreeVectorScale sets each axis separately, and with no match the current localScale is
	/// returned unchanged.
	/// </summary>
	protected Vector3 GetRatioScale(GameEnums.eScreenRatio screenRatio)
	{
		for (int i = 0; i < m_ScaleByRatios.Count; i++)
		{
			ScaleByRatio scaleByRatio = m_ScaleByRatios[i];
			if (scaleByRatio.ScreenRatio == screenRatio)
			{
				if (scaleByRatio.UseThreeVectorScale)
				{
					return scaleByRatio.ThreeVectorScale;
				}
				return scaleByRatio.Scale * Vector3.one;
			}
		}
		return base.transform.localScale;
	}
}

/*
 * In Awake, applies the Vector3 scale of the first entry whose ratio equals
 * GenericFunctions.ScreenRatio, and leaves the current localScale when no entry matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class GGTVectorScaleByDeviceRatio : MonoBehaviour
{
	[System.Serializable]
	protected class ScaleByRatio
	{
		public Vector3 Scale;

		public GameEnums.eScreenRatio ScreenRatio = GameEnums.eScreenRatio.iPad_4_3;
	}

	[SerializeField]
	protected List<ScaleByRatio> m_ScaleByRatios;

	protected void Awake()
	{
		base.transform.localScale = GetRatioScale(GenericFunctions.ScreenRatio);
	}

	protected Vector3 GetRatioScale(GameEnums.eScreenRatio screenRatio)
	{
		for (int i = 0; i < m_ScaleByRatios.Count; i++)
		{
			ScaleByRatio scaleByRatio = m_ScaleByRatios[i];
			if (scaleByRatio.ScreenRatio == screenRatio)
			{
				return scaleByRatio.Scale;
			}
		}
		return base.transform.localScale;
	}
}

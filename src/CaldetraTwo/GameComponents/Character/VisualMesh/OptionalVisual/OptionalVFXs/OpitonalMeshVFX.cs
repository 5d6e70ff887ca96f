/*
 * Shows the listed transforms when the optional VFX activates and hides them when it deactivates,
 * by toggling each one's game object after the base call.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpitonalMeshVFX : OptionalVFX
{
	[SerializeField]
	protected List<Transform> m_OptionalMeshes = new List<Transform>();

	protected override void Activate()
	{
		base.Activate();
		ActivateMeshes(isActive: true);
	}

	protected override void Deactivate()
	{
		base.Deactivate();
		ActivateMeshes(isActive: false);
	}

	protected void ActivateMeshes(bool isActive)
	{
		for (int i = 0; i < m_OptionalMeshes.Count; i++)
		{
			m_OptionalMeshes[i].gameObject.SetActive(isActive);
		}
	}
}

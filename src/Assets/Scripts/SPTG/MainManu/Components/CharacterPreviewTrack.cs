/*
 * A preview track whose renderers fade near given points. Init gives each fading renderer its own
 * material. UpdateFadeProperty then writes four fade-anchor distances into each material, each
 * measured along that renderer's local z axis. Length is the x distance between the start and end
 * anchors, computed on first read and cached.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterPreviewTrack : MonoBehaviour
{
	[SerializeField]
	protected Transform m_StartAnchor;

	[SerializeField]
	protected Transform m_EndAnchor;

	protected bool m_IsInit;

	protected List<Material> m_CachedMaterials;

	[SerializeField]
	protected List<Renderer> m_FadingRenderers = new List<Renderer>();

	/// <summary>
	/// float.MaxValue marks "not yet computed", so the anchors are read only once.
	/// </summary>
	protected float m_Length = float.MaxValue;

	public float Length
	{
		get
		{
			if (m_Length == float.MaxValue)
				m_Length = Mathf.Abs(m_EndAnchor.localPosition.x - m_StartAnchor.localPosition.x);

			return m_Length;
		}
	}

	/// <summary>
	/// Destroys the per-renderer material copies made by Init.
	/// </summary>
	protected void OnDestroy()
	{
		if (m_CachedMaterials != null)
		{
			for (int i = m_CachedMaterials.Count - 1; i >= 0; i--)
			{
				if (m_CachedMaterials[i] != null)
					Object.Destroy(m_CachedMaterials[i]);
			}

			m_CachedMaterials.Clear();
			m_CachedMaterials = null;
		}
	}

	/// <summary>
	/// Only the first call copies materials. Later calls do nothing.
	/// </summary>
	public void Init()
	{
		if (!m_IsInit)
		{
			m_IsInit = true;

			m_CachedMaterials = new List<Material>(m_FadingRenderers.Count);

			for (int i = 0; i < m_FadingRenderers.Count; i++)
			{
				// clone to do not affect editor's instance
				var clonedMaterial = m_FadingRenderers[i].material;
				m_FadingRenderers[i].material = clonedMaterial;

				m_CachedMaterials.Add(clonedMaterial);
			}
		}
	}

	public void UpdateFadeProperty(Transform tracksFrontFadeStartAnchor, Transform tracksFrontFadeEndAnchor, 
				Transform tracksBackFadeStartAnchor, Transform tracksBackFadeEndAnchor)
	{
		// Does nothing until Init has run.
		if (m_CachedMaterials != null)
		{
			// Material i belongs to renderer i because Init filled both lists in the same order.
			// Changing m_FadingRenderers after Init breaks that pairing.
			for (int i = 0; i < m_CachedMaterials.Count; i++)
			{
				var frontStartDistance = GetDistanceOf(tracksFrontFadeStartAnchor, m_FadingRenderers[i].transform);
				var frontEndDistance = GetDistanceOf(tracksFrontFadeEndAnchor, m_FadingRenderers[i].transform);

				var backStartDistance = GetDistanceOf(tracksBackFadeStartAnchor, m_FadingRenderers[i].transform);
                var backEndDistance = GetDistanceOf(tracksBackFadeEndAnchor, m_FadingRenderers[i].transform);

                m_CachedMaterials[i].SetFloat("_FrontFadeStartDistance", frontStartDistance);
                m_CachedMaterials[i].SetFloat("_FrontFadeEndDistance", frontEndDistance);
                m_CachedMaterials[i].SetFloat("_BackFadeStartDistance", backStartDistance);
                m_CachedMaterials[i].SetFloat("_BackFadeEndDistance", backEndDistance);
            }
		}
	}

	/// <summary>
	/// The point is briefly reparented under the mesh to read its local z, then put back. Unity
	/// keeps world position on a parent change, so the point does not move. The value is in the
	/// mesh's local units: with the mesh at z 0 and scale 1, a point at world z 3 gives 3.
	/// </summary>
	protected float GetDistanceOf(Transform point, Transform trackMesh)
    {
        var oldParent = point.parent;
        point.parent = trackMesh;

        var distance = point.localPosition.z;

        point.parent = oldParent;

        return distance;
    }
}

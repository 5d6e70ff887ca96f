/*
 * Shows and hides a set of renderers with Unity CullingGroups, using bounding spheres taken from
 * sphere colliders. In the editor, Reset gathers child renderers and adds a sphere collider to
 * mark a region. At Start the colliders become bounding spheres, and one group is made per player
 * camera: one in single player, two in two-player mode. Each group's callback records its
 * visibility and toggles every listed renderer, and OnDestroy disposes the groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LandanoCullingGroup : MonoBehaviour
{
	[SerializeField]
	private List<SphereCollider> m_SphereColliders;

	[SerializeField]
	private Renderer m_Removal;

	[SerializeField]
	private List<BoundingSphere> m_BoundingSpheres = new List<BoundingSphere>();

	[SerializeField]
	private List<Renderer> m_Renderers = new List<Renderer>();

	private CullingGroup m_Player1Group;

	private CullingGroup m_Player2Group;

	/// <summary>
	/// Both flags start true, so in two-player mode renderers stay shown until both cameras have
	/// reported them invisible.
	/// </summary>
	private bool m_Group1Visible = true;

	private bool m_Group2Visible = true;

	private bool m_Is2Player;

	private void Reset()
	{
		Populate();
		AddCollider();
	}

	private void Start()
	{
		// Does nothing when the services or RaceUtilities are missing, which leaves the renderers
		// enabled and creates no groups.
		if (!ApplicationServices.IsInstanceNull && ApplicationServices.Instance.GameStatusService != null && !RaceUtilities.IsInstanceNull)
		{
			m_Is2Player = (ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.TWO_PLAYERS);
			foreach (SphereCollider sphereCollider in m_SphereColliders)
			{
				BoundingSphere boundingSphere = default(BoundingSphere);
				// Each sphere is the collider center offset by the transform position, with the
				// collider radius unchanged. The collider is then disabled, and the sphere is
				// appended after any spheres already serialized.
				boundingSphere.position = sphereCollider.center + base.transform.position;
				boundingSphere.radius = sphereCollider.radius;
				sphereCollider.enabled = false;
				m_BoundingSpheres.Add(boundingSphere);
			}
			if (m_Is2Player)
			{
				SetupGroup(ref m_Player1Group, RaceUtilities.Instance.LeftCameraStateMachineController.PlayerCamera, PlayerOneChanged);
				SetupGroup(ref m_Player2Group, RaceUtilities.Instance.RightCameraStateMachineController.PlayerCamera, PlayerTwoChanged);
			}
			else
			{
				Camera camera = ApplicationServices.Instance.GameStatusService.TrainsOnTracksSwitched ? RaceUtilities.Instance.RightCameraStateMachineController.PlayerCamera : RaceUtilities.Instance.LeftCameraStateMachineController.PlayerCamera;
				SetupGroup(ref m_Player1Group, camera, PlayerOneChanged);
			}
		}
	}

	private void OnDestroy()
	{
		if (m_Player1Group != null)
		{
			m_Player1Group.Dispose();
			m_Player1Group = null;
		}
		if (m_Player2Group != null)
		{
			m_Player2Group.Dispose();
			m_Player2Group = null;
		}
	}

	public void AddCollider()
	{
		if (m_SphereColliders == null)
		{
			m_SphereColliders = new List<SphereCollider>();
		}
		m_SphereColliders.Add(base.gameObject.AddComponent<SphereCollider>());
	}

	public void Populate()
	{
		GetComponentsInChildren(m_Renderers);
	}

	public void Remove()
	{
		if (m_Removal != null)
		{
			int index = m_Renderers.IndexOf(m_Removal);
			if (index >= 0 && index < m_Renderers.Count)
			{
				m_Renderers.RemoveAt(index);
			}
			else
			{
				Debug.Log("NOT IN LIST");
			}
		}
	}

	private void SetupGroup(ref CullingGroup group, Camera camera, CullingGroup.StateChanged callback)
	{
		group = new CullingGroup();
		group.targetCamera = camera;
		group.SetBoundingSphereCount(m_BoundingSpheres.Count);
		// The group gets a fresh array copied from the list, so later changes to the list do not
		// reach it.
		group.SetBoundingSpheres(m_BoundingSpheres.ToArray());
		group.onStateChanged = (CullingGroup.StateChanged)Delegate.Combine(group.onStateChanged, callback);
		// ORs the visibility of every sphere and hides the renderers only when none is visible.
		bool isVisible = group.IsVisible(0);
		for (int i = 1; i < m_BoundingSpheres.Count; i++)
		{
			isVisible |= group.IsVisible(i);
		}
		if (!isVisible)
		{
			Hide();
		}
	}

	private void Hide()
	{
		SetEnabled(false);
	}

	private void Show()
	{
		SetEnabled(true);
	}

	private void SetEnabled(bool status)
	{
		foreach (Renderer renderer in m_Renderers)
		{
			if (renderer != null)
			{
				renderer.enabled = status;
			}
		}
	}

	private void PlayerOneChanged(CullingGroupEvent evt)
	{
		if (evt.hasBecomeInvisible)
		{
			m_Group1Visible = false;
			// In single player, group one going invisible hides the renderers. In two-player mode
			// it hides them only if group two is also invisible.
			if (!m_Group2Visible || !m_Is2Player)
			{
				Hide();
			}
		}
		if (evt.hasBecomeVisible)
		{
			m_Group1Visible = true;
			Show();
		}
	}

	private void PlayerTwoChanged(CullingGroupEvent evt)
	{
		if (evt.hasBecomeInvisible)
		{
			m_Group2Visible = false;
			if (!m_Group1Visible)
			{
				Hide();
			}
		}
		if (evt.hasBecomeVisible)
		{
			m_Group2Visible = true;
			Show();
		}
	}
}

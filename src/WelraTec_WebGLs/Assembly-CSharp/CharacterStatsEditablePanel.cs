/*
 * Lets the player move stat cogs between starting speed, acceleration and boost for one train.
 * Init loads the character data, spawns one draggable cog per current point of each stat over that
 * stat's slot, and hooks cog and button events. At most one cog is unplaced at a time. Tapping or
 * dragging a placed cog, or pressing a stat button while nothing is lifted, takes a cog off its
 * stat through DecreaseStat. Releasing it over a stat collider, or pressing a stat button, puts it
 * back through IncreaseStat unless IsStatMaxedOut reports that stat full. While a cog is unplaced
 * the other cogs are hidden, the arrows show and the proceed button is hidden; proceeding saves
 * the data, notifies listeners and destroys the panel's GameObject.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CharacterStatsEditablePanel : MonoBehaviour
{
	private const float HINT_TIMER_DURATION = 8f;
	private const float HINT_MOVE_DURATION = 1f;
	private const float HINT_SCALE_DURATION = 1f;
	private const float HINT_WAIT_DURATION = 1f;
	private const string DRAGGABLE_COG_PREFAB_PATH = "Prefabs/UI/DraggableCog";
	[SerializeField] protected CogUpgradePanel m_CogUpgradePanel;
	[SerializeField] protected TapPulseHint m_TapPulseHint;

	[SerializeField][Header("Buttons")] protected UIButton m_StartingSpeedButton;
	[SerializeField] protected UIButton m_AccelerationButton;
	[SerializeField] protected UIButton m_BoostButton;
	[SerializeField] protected UIButton m_ProceedButton;

	[SerializeField][Header("Colliders")]
	protected Collider m_StartingSpeedBoxCollider;
	[SerializeField] protected Collider m_AccelerationBoxCollider;
	[SerializeField] protected Collider m_BoostBoxCollider;

	[SerializeField][Header("Anchors")] protected Transform m_ArrowsAnchor;
	[SerializeField] protected Transform m_PanelVisibleAnchor;
	[SerializeField] protected Transform m_PanelHiddenAnchor;
	[SerializeField] protected Transform m_DraggableCogStartAnchor;

	[SerializeField][Header("Audio")] protected AudioClip m_CogPlacedOnStatSFX;
	[SerializeField] protected AudioClip m_MoveCardForUpgradeSFX;
	[SerializeField] protected AudioClip m_CardEvolutionSFX;
	[SerializeField][Header("Audio")] private AudioClip m_UpgradeSFX;

	[SerializeField]
	[Space]
	protected EliteUIPanel m_UIPanel;

	/// <summary>
	/// One entry per spawned cog. m_AssociatedStat is NONE while that cog is the unplaced one.
	/// </summary>
	protected List<DraggableCogData> m_DraggableCogDatas = new List<DraggableCogData>();

	[SerializeField] protected ParticleSystem m_PlacedCogParticleSystem;
	/// <summary>
	/// Non-null while a cog is lifted off its stat. While it is set, stat buttons and drops place
	/// this cog instead of lifting another.
	/// </summary>
	protected DraggableCogData m_CurrentlyUnplacedCog;

	protected Transform m_IncreasedStat;
	protected GameEnums.eTrainIDs m_TrainId;

	/// <summary>
	/// The setter also runs OnUnplacedCogStatusChanged, so assigning through the property rather
	/// than the field is what hides or reshows the other cogs.
	/// </summary>
	protected DraggableCogData CurrentlyUnplacedCog
	{
		get { return m_CurrentlyUnplacedCog; }
		set
		{
			m_CurrentlyUnplacedCog = value;
			OnUnplacedCogStatusChanged(value);
		}
	}

	private System.Action<GameEnums.eTrainIDs> m_OnProceedAction;

	/// <summary>
	/// add removes the handler before adding it, so subscribing the same delegate twice still calls
	/// it once per proceed.
	/// </summary>
	public event Action<GameEnums.eTrainIDs> OnProceedAction
	{
		add
		{
			this.m_OnProceedAction -= value;
			this.m_OnProceedAction += value;
		}
		remove { this.m_OnProceedAction -= value; }
	}

	protected List<Renderer> m_HighlightedCogRenderers = new List<Renderer>();

	/// <summary>
	/// Undoes the cog and button subscriptions made in Init and drops both cog lists. The button
	/// null checks mirror the ones in Init.
	/// </summary>
	private void OnDestroy()
	{
		if (m_DraggableCogDatas != null)
		{
			for (int i = 0; i < m_DraggableCogDatas.Count; i++)
			{
				DraggableCogData cogData = m_DraggableCogDatas[i];
				if (cogData != null)
				{
					cogData.m_Cog.OnCogPressed -= OnCogDragBegin;
					cogData.m_Cog.OnCogReleased -= OnCogReleased;
					cogData.m_Cog.OnCogMoveBegan -= OnCogMoveBegan;
					cogData.m_Cog.OnCogTapped -= OnCogTapped;
				}
			}

			m_DraggableCogDatas.Clear();
			m_DraggableCogDatas = null;
		}

		if (m_SearchCogDatas != null)
		{
			m_SearchCogDatas.Clear();
			m_SearchCogDatas = null;
		}

		if (m_StartingSpeedButton != null)
		{
			m_StartingSpeedButton.ButtonFiredResponse -= OnStartingSpeedButtonPressed;
		}

		if (m_AccelerationButton != null)
		{
			m_AccelerationButton.ButtonFiredResponse -= OnAccelerationPressed;
		}

		if (m_BoostButton != null)
		{
			m_BoostButton.ButtonFiredResponse -= OnBoostPressed;
		}

		if (m_ProceedButton != null)
		{
			m_ProceedButton.ButtonFiredResponse -= OnProceedPressed;
		}

		m_UIPanel.OnCompleteCallback -= OnPanelAnimationComplete;
		m_OnProceedAction = null;
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus == false && m_CurrentlyUnplacedCog != null)
		{
			// User pressed home button while panel was open. Move cog back to the start or it could be stuck halfway
			m_CurrentlyUnplacedCog.m_Cog.transform.localPosition = Vector3.zero;
			SingletonComponent<TouchManager>.Instance.CancelAllTouches();
		}
	}

	public void Init(GameEnums.eTrainIDs trainId)
	{
		m_TrainId = trainId;
		// Initalize gets the train id before any slot lists are read below, because the cogs are
		// placed on those slots.
		m_CogUpgradePanel.Initalize(m_TrainId, false);
		m_TapPulseHint.Init(2f, 0.3f);

		if (m_StartingSpeedButton != null)
		{
			m_StartingSpeedButton.ButtonFiredResponse += OnStartingSpeedButtonPressed;
		}

		if (m_AccelerationButton != null)
		{
			m_AccelerationButton.ButtonFiredResponse += OnAccelerationPressed;
		}

		if (m_BoostButton != null)
		{
			m_BoostButton.ButtonFiredResponse += OnBoostPressed;
		}

		if (m_ProceedButton != null)
		{
			m_ProceedButton.ButtonFiredResponse += OnProceedPressed;
		}

		CharacterDatas.CharacterData characterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_TrainId);
		characterData.LoadAll();
		// The prefab is loaded once and instantiated per stat point. For example, stats 2, 1 and 3
		// spawn six cogs, the first two over StartingBoostCogs[0] and [1]. Each slot list must
		// hold at least as many entries as its stat value.
		DraggableCog cogResource = Resources.Load<DraggableCog>(DRAGGABLE_COG_PREFAB_PATH);
		for (int i = 0; i < characterData.CurrentStartingSpeedStat; i++)
		{
			DraggableCogData dragCog = CreateNewDraggableCogData(cogResource, CharacterCard.eCharacterStat.STARTING_SPEED, m_CogUpgradePanel.StartingBoostCogs[i].StatCog.transform.position);
		}

		for (int i = 0; i < characterData.CurrentAccelerationStat; i++)
		{
			DraggableCogData dragCog = CreateNewDraggableCogData(cogResource, CharacterCard.eCharacterStat.ACCELERATION, m_CogUpgradePanel.AccelerationCogStats[i].StatCog.transform.position);
		}

		for (int i = 0; i < characterData.CurrentBoostStat; i++)
		{
			DraggableCogData dragCog = CreateNewDraggableCogData(cogResource, CharacterCard.eCharacterStat.BOOST, m_CogUpgradePanel.BoostCogStats[i].StatCog.transform.position);
		}

		// Handlers are hooked only after every cog exists. Placed cogs keep their visual hidden,
		// and it is shown again only when a cog is lifted.
		for (int i = 0; i < m_DraggableCogDatas.Count; i++)
		{
			DraggableCogData dragCog = m_DraggableCogDatas[i];
			if (dragCog != null)
			{
				dragCog.m_Cog.OnCogPressed += OnCogDragBegin;
				dragCog.m_Cog.OnCogReleased += OnCogReleased;
				dragCog.m_Cog.OnCogMoveBegan += OnCogMoveBegan;
				dragCog.m_Cog.OnCogTapped += OnCogTapped;
				dragCog.m_Cog.VisualContainer.gameObject.SetActive(false);
			}
		}

		// The panel starts with every cog placed, so the proceed button and hint show and the
		// arrows stay hidden.
		ShowCheckmarkButton(true);
		m_ArrowsAnchor.gameObject.SetActive(false);
		m_UIPanel.OnCompleteCallback += OnPanelAnimationComplete;
	}

	public void ShowPanel()
	{
		m_UIPanel.Show(false, true);
	}

	protected void OnPanelAnimationComplete(bool isHidden, EliteUIPanel panel)
	{
		// The voice-over plays only when the show animation finishes, not after a hide.
		if (isHidden == false)
		{
			VOController.PlayVoiceOver("UPGRADE_STAT_HINT", null, 30f, string.Empty, null);
		}
	}

	protected DraggableCogData CreateNewDraggableCogData(DraggableCog resource, CharacterCard.eCharacterStat stat, Vector3 startPosition)
	{
		// The cog is parented under the start anchor, so setting localPosition to zero later sends
		// it back to that anchor. Its world position here puts it over its stat slot.
		DraggableCog cogObj = UnityEngine.Object.Instantiate(resource, m_DraggableCogStartAnchor);
		cogObj.Init();
		cogObj.transform.position = startPosition;

		DraggableCogData draggableCogData = new DraggableCogData();
		draggableCogData.m_Cog = cogObj;
		draggableCogData.m_AssociatedStat = stat;
		m_DraggableCogDatas.Add(draggableCogData);
		return draggableCogData;
	}

	/// <summary>
	/// Tap lifts a placed cog: its stat loses a point, its visual shows, it jumps to the start
	/// anchor and its stat becomes NONE. Taps are ignored while another cog is already lifted.
	/// </summary>
	protected void OnCogTapped(DraggableCog cog)
	{
		if (m_CurrentlyUnplacedCog == null)
		{
			DraggableCogData cogData = GetCogData(cog);
			m_CogUpgradePanel.DecreaseStat(cogData.m_AssociatedStat);
			cogData.m_Cog.VisualContainer.gameObject.SetActive(true);
			cogData.m_Cog.transform.localPosition = Vector3.zero;
			cogData.m_AssociatedStat = CharacterCard.eCharacterStat.NONE;
			CurrentlyUnplacedCog = cogData;
			ShowCheckmarkButton(false);
			m_ArrowsAnchor.gameObject.SetActive(true);
			m_PlacedCogParticleSystem.Stop();
		}
	}

	protected void OnCogDragBegin(DraggableCog cog)
	{
	}

	/// <summary>
	/// Starting a drag lifts the cog like a tap but leaves it under the finger. The old stat's
	/// remaining cogs are then packed onto the first slots, e.g. dragging the middle of three boost
	/// cogs moves the other two to slots 0 and 1. The white pulse turns on for every drag,
	/// including a drag of the already lifted cog.
	/// </summary>
	protected void OnCogMoveBegan(DraggableCog cog)
	{
		if (m_CurrentlyUnplacedCog == null)
		{
			DraggableCogData cogData = GetCogData(cog);
			CharacterCard.eCharacterStat statType = cogData.m_AssociatedStat;
			m_CogUpgradePanel.DecreaseStat(cogData.m_AssociatedStat);
			cogData.m_Cog.VisualContainer.gameObject.SetActive(true);
			cogData.m_AssociatedStat = CharacterCard.eCharacterStat.NONE;
			CurrentlyUnplacedCog = cogData;
			RefreshDraggableCogPositions(statType);
			ShowCheckmarkButton(false);
			m_ArrowsAnchor.gameObject.SetActive(true);
			m_PlacedCogParticleSystem.Stop();
		}

		m_CogUpgradePanel.ActivateCogWhitePulse(true);
	}

	/// <summary>
	/// Only the currently lifted cog reacts to release. Releases of any other cog are ignored.
	/// </summary>
	protected void OnCogReleased(DraggableCog cog)
	{
		if (m_CurrentlyUnplacedCog == null || m_CurrentlyUnplacedCog.m_Cog != cog)
		{
			return;
		}

		CharacterCard.eCharacterStat droppedOnStatType = GetDroppedOnStat(cog);
		DraggableCogData cogData = GetCogData(cog);
		cogData.m_AssociatedStat = droppedOnStatType;
		m_CogUpgradePanel.ActivateCogWhitePulse(false);
		// A drop outside all three colliders sends the cog back to the start anchor, where it
		// stays lifted. Re-assigning through the property re-runs the visibility update.
		if (droppedOnStatType == CharacterCard.eCharacterStat.NONE)
		{
			cog.transform.localPosition = Vector3.zero;
			CurrentlyUnplacedCog = cogData;
		}
		else
		{
			// A drop on a full stat is rejected the same way as a drop on nothing.
			if (IsStatMaxedOut(droppedOnStatType))
			{
				cogData.m_AssociatedStat = CharacterCard.eCharacterStat.NONE;
				CurrentlyUnplacedCog = cogData;
				cog.transform.localPosition = Vector3.zero;
				return;
			}

			// Cleared before placing so the other cogs reappear. The cog is parked at the slot
			// transform IncreaseStat returns, with its visual hidden.
			CurrentlyUnplacedCog = null;

			if (m_CogPlacedOnStatSFX != null)
			{
				AudioManager.Instance.PlaySFX(m_CogPlacedOnStatSFX);
			}

			m_IncreasedStat = m_CogUpgradePanel.IncreaseStat(droppedOnStatType);
			cog.VisualContainer.gameObject.SetActive(false);
			cog.transform.position = m_IncreasedStat.position;
			ShowCheckmarkButton(true);
			m_ArrowsAnchor.gameObject.SetActive(false);
			m_PlacedCogParticleSystem.transform.position = m_IncreasedStat.position;
			m_PlacedCogParticleSystem.Play();
		}
	}

	/// <summary>
	/// Compares the character data's current counts with the scriptable-object maximums, e.g.
	/// current boost 3 with maximum 3 counts as full. Any other stat, including NONE, falls through
	/// to false.
	/// </summary>
	protected bool IsStatMaxedOut(CharacterCard.eCharacterStat stat)
	{
		CharactersScriptableObject.CharacterScriptableObjectData characterSOData = ApplicationServices.Instance.CharactersService.CharacterScriptableObject.GetData(m_TrainId);
		CharacterDatas.CharacterData characterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_TrainId);

		switch (stat)
		{
			case CharacterCard.eCharacterStat.ACCELERATION:
				{
					if (characterData.CurrentAccelerationStat >= characterSOData.MaximumAccelerationStat)
					{
						return true;
					}
				}
				break;

			case CharacterCard.eCharacterStat.BOOST:
				{
					if (characterData.CurrentBoostStat >= characterSOData.MaximumBoostStat)
					{
						return true;
					}
				}
				break;

			case CharacterCard.eCharacterStat.STARTING_SPEED:
				{
					if (characterData.CurrentStartingSpeedStat >= characterSOData.MaximumStartingSpeedStat)
					{
						return true;
					}
				}
				break;
		}

		return false;
	}

	/// <summary>
	/// The proceed button and the tap hint are always switched together.
	/// </summary>
	protected void ShowCheckmarkButton(bool active)
	{
		m_ProceedButton.gameObject.SetActive(active);
		m_TapPulseHint.PlayHint(active, true);
	}

	protected void OnStartingSpeedButtonPressed()
	{
		OnStatPressed(CharacterCard.eCharacterStat.STARTING_SPEED);
	}

	protected void OnAccelerationPressed()
	{
		OnStatPressed(CharacterCard.eCharacterStat.ACCELERATION);
	}

	protected void OnBoostPressed()
	{
		OnStatPressed(CharacterCard.eCharacterStat.BOOST);
	}

	/// <summary>
	/// Stat buttons work in both directions. With a cog lifted, they place it on this stat unless
	/// the stat is full. With nothing lifted, they lift that stat's last cog. After either case,
	/// all three buttons are cancelled.
	/// </summary>
	protected void OnStatPressed(CharacterCard.eCharacterStat stat)
	{
		if (m_CurrentlyUnplacedCog != null)
		{
			if (!IsStatMaxedOut(stat))
			{
				if (m_CogPlacedOnStatSFX != null)
				{
					AudioManager.Instance.PlaySFX(m_CogPlacedOnStatSFX);
				}

				m_IncreasedStat = m_CogUpgradePanel.IncreaseStat(stat);
				m_CurrentlyUnplacedCog.m_AssociatedStat = stat;
				m_CurrentlyUnplacedCog.m_Cog.VisualContainer.gameObject.SetActive(false);
				m_CurrentlyUnplacedCog.m_Cog.transform.position = m_IncreasedStat.position;
				CurrentlyUnplacedCog = null;
				ShowCheckmarkButton(true);
				m_ArrowsAnchor.gameObject.SetActive(false);
				if (m_IncreasedStat != null)
				{
					m_PlacedCogParticleSystem.transform.position = m_IncreasedStat.position;
				}

				m_PlacedCogParticleSystem.Play();
			}
		}
		else
		{
			// GetLastCogData packs the stat's cogs onto its slots first, so the cog returned sits
			// in the highest filled slot. It is null when the stat has no cogs, and then nothing
			// is lifted.
			DraggableCogData draggableCogData = GetLastCogData(stat);
			if (draggableCogData != null)
			{
				draggableCogData.m_Cog.VisualContainer.gameObject.SetActive(true);
				draggableCogData.m_Cog.transform.localPosition = Vector3.zero;
				draggableCogData.m_AssociatedStat = CharacterCard.eCharacterStat.NONE;
				CurrentlyUnplacedCog = draggableCogData;
				m_CogUpgradePanel.DecreaseStat(stat);
				ShowCheckmarkButton(false);
				m_ArrowsAnchor.gameObject.SetActive(true);
				m_PlacedCogParticleSystem.Stop();
			}
		}

		m_StartingSpeedButton.CancelButton();
		m_AccelerationButton.CancelButton();
		m_BoostButton.CancelButton();
	}

	protected CharacterCard.eCharacterStat GetDroppedOnStat(DraggableCog cog)
	{
		// Checked in the order starting speed, acceleration, boost: the cog's world position is
		// tested against each collider's world-space bounds, and the first match wins where bounds
		// overlap.
		if (m_StartingSpeedBoxCollider.bounds.Contains(cog.transform.position))
		{
			return CharacterCard.eCharacterStat.STARTING_SPEED;
		}
		else if (m_AccelerationBoxCollider.bounds.Contains(cog.transform.position))
		{
			return CharacterCard.eCharacterStat.ACCELERATION;
		}
		else if (m_BoostBoxCollider.bounds.Contains(cog.transform.position))
		{
			return CharacterCard.eCharacterStat.BOOST;
		}

		return CharacterCard.eCharacterStat.NONE;
	}

	protected void OnProceedPressed()
	{
		// Data is saved before listeners run. Destroying the GameObject afterwards triggers
		// OnDestroy, which removes all subscriptions.
		ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(m_TrainId).SaveAll();
		if (m_OnProceedAction != null)
		{
			m_OnProceedAction(m_TrainId);
		}

		ShowCheckmarkButton(false);
		m_UIPanel.Hide(0, false, true);
		// Not pretty, but since its a prefab won't be viewing through inspector so its okay
		GameObject.Destroy(this.gameObject);
	}

	/// <summary>
	/// Linear search by reference. Returns null when the cog was not spawned by this panel.
	/// </summary>
	private DraggableCogData GetCogData(DraggableCog cog)

	{
		for (int i = 0; i < m_DraggableCogDatas.Count; i++)
		{
			DraggableCogData dCog = m_DraggableCogDatas[i];
			if (dCog.m_Cog == cog)
			{
				return dCog;
			}
		}

		return null;
	}

	/// <summary>
	/// Shared result buffer. GetCogDatas clears and refills it, so a returned list is valid only
	/// until the next call. GetLastCogData reads it right after RefreshDraggableCogPositions has
	/// filled it.
	/// </summary>
	protected List<DraggableCogData> m_SearchCogDatas = new List<DraggableCogData>();

	private List<DraggableCogData> GetCogDatas(CharacterCard.eCharacterStat stat)
	{
		m_SearchCogDatas.Clear();
		for (int i = 0; i < m_DraggableCogDatas.Count; i++)
		{
			DraggableCogData dCog = m_DraggableCogDatas[i];
			if (dCog.m_AssociatedStat == stat)
			{
				m_SearchCogDatas.Add(dCog);
			}
		}

		return m_SearchCogDatas;
	}

	private DraggableCogData GetLastCogData(CharacterCard.eCharacterStat stat)
	{
		DraggableCogData lastCog = null;

		RefreshDraggableCogPositions(stat);
		if (m_SearchCogDatas.Count > 0)
		{
			lastCog = m_SearchCogDatas[m_SearchCogDatas.Count - 1];
		}

		return lastCog;
	}

	/// <summary>
	/// Moves the i-th cog of the stat, in spawn order, onto the i-th slot. NONE matches no case, so
	/// cogStats stays null and nothing moves.
	/// </summary>
	private void RefreshDraggableCogPositions(CharacterCard.eCharacterStat stat)
	{
		List<DraggableCogData> cogDatas = GetCogDatas(stat);
		List<CharacterCard.CogStat> cogStats = null;

		switch (stat)
		{
			case CharacterCard.eCharacterStat.ACCELERATION:
				cogStats = m_CogUpgradePanel.AccelerationCogStats;
				break;
			case CharacterCard.eCharacterStat.BOOST:
				cogStats = m_CogUpgradePanel.BoostCogStats;
				break;
			case CharacterCard.eCharacterStat.STARTING_SPEED:
				cogStats = m_CogUpgradePanel.StartingBoostCogs;
				break;
		}

		if (cogStats != null)
		{
			for (int i = 0; i < cogDatas.Count; i++)
			{
				DraggableCogData dCog = cogDatas[i];
				dCog.m_Cog.transform.position = cogStats[i].StatCog.transform.position;
			}
		}
	}


	/// <summary>
	/// While a cog is lifted, every other cog's whole GameObject is deactivated. Passing null
	/// reactivates them all. This differs from the visual-container toggling used elsewhere.
	/// </summary>
	private void OnUnplacedCogStatusChanged(DraggableCogData unplacedCogData)
	{
		bool shouldShowDraggableCog = unplacedCogData == null;
		for (int i = 0; i < m_DraggableCogDatas.Count; i++)
		{
			DraggableCogData dCog = m_DraggableCogDatas[i];
			if (dCog != unplacedCogData)
			{
				dCog.m_Cog.gameObject.SetActive(shouldShowDraggableCog);
			}
		}
	}

	/// <summary>
	/// Pairs a spawned cog with the stat it currently counts toward, or NONE while it is lifted.
	/// </summary>
	protected class DraggableCogData
	{
		public DraggableCog m_Cog;
		public CharacterCard.eCharacterStat m_AssociatedStat;
	}
}

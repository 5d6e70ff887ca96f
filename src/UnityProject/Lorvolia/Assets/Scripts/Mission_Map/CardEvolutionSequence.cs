/*
 * Plays the card evolution payoff on the mission map, driven by DOTween sequences and two
 * pause-aware timers. StartEvolutionPayoff darkens the screen, pops the defeated-rival counter,
 * slides the UI panel away and drops a large card, then hands off to
 * StartParticleEvolutionSequence. That method streams particles from the small UI card to the
 * large card and starts the card's white flash. The card's OnWhiteFlashComplete event then evolves
 * the card, spins light rays, shows the status banner and queues voiceovers; once they end, the
 * main menu flow action fires. Init must run first, Update must keep ticking the timers, and
 * OnDestroy tears everything down.
 */
using System;
using System.Collections.Generic;
using TelraTia.Voiceovers;
using VoiceoverResources = TelraTia.Voiceovers.VoiceoverResources;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CardEvolutionSequence : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Added on each loop in LocalAxisAdd mode; the white ray uses it as is and the blue ray
	/// negates it, so the two spin in opposite directions.
	/// </summary>
	private static readonly Vector3 FULL_Z_ROTATION = new Vector3(0, 0, 360);

	private const float SFX_DELAY = 2.5f;
	/// <summary>
	/// Wait after the voiceovers finish before the main menu action is triggered.
	/// </summary>
	private const float ENDING_SEQUENCE_DURATION = 2f;
	private const float WHITE_FLASH_HIDE_DURATION = 1f;
	/// <summary>
	/// Seconds the card stays fully white before the flash is removed and the payoff effects start.
	/// </summary>
	private const float WHITE_FLASH_WAIT_DURATION = 1f;
	/// <summary>
	/// Seconds per full turn of the rays, so they turn 36 degrees per second.
	/// </summary>
	private const float RAY_ROTATION_DURATION = 10f;
	private const float TRAIN_UPGRADED_DURATION = 1f;

	private const float PAYOFF_CARD_TWEEN_DURATION = 0.35f;
	private const float LARGE_CARD_INITIAL_SCALE_PERCENT = 0.75f;
	private const float NUMBER_SCALE_DURATION = 0.2f;
	/// <summary>
	/// Only the alpha of the darken quad's colour is tweened to this; its RGB is kept.
	/// </summary>
	private const float DARK_QUAD_TARGET_ALPHA = 0.75f;
	private const float PULSE_SCALE_DURATION = 1f;
	/// <summary>
	/// The pulse's final scale is its starting localScale times this, e.g. a scale of 0.1 ends at
	/// 4.
	/// </summary>
	private const float PULSE_SCALE_MULTIPLYER = 40f;

	/// <summary>
	/// Sprite name prefixes; SetSpecialStatusTextSprite appends the current language string to form
	/// the full sprite name.
	/// </summary>
	private const string SPECIAL_TEXT_SPRITE_UPGRADE = "UPGRADED_ _";
	private const string SPECIAL_TEXT_SPRITE_EVOLVED = "EVOLVED__";
	private const float SPECIAL_NAME_CLOSENESS_TOLERANCE = 0.0f;
	private const float SPECIAL_STATUS_CLOSENESS_TOLERANCE = 0.0f;

	#endregion

	#region Inspector Variables
	[Header("Anchors")]
	[SerializeField]
	private Transform m_CardAnchor;
	[SerializeField]
	private Transform m_SmallCardAnchor;
	[SerializeField]
	private Transform m_NumberCenterAnchor;

	[SerializeField]
	private Transform m_UIPanelOffscreeenAnchor;
	[SerializeField]
	private Transform m_CardOnScreenAnchor;
	[SerializeField]
	private Transform m_TrainUpgradedStartAnchor;
	[SerializeField]
	private Transform m_TrainUpgradedEndAnchor;
	[SerializeField]
	private MissionMap m_MissionMap;

	[SerializeField]
	private ParticleSystem m_StarParticles;
	[SerializeField]
	private ParticleSystem m_StarParticlesBurst;
	[SerializeField]
	private ParticleSystem m_SparkParticles;
	[SerializeField]
	private ParticleSystem m_TrainUpgradedSparkles;
	[SerializeField]
	private ParticleSystem m_TrainUpgradedSparks;
	[SerializeField]
	private ParticleSystem m_CardStreamParticles;
	[SerializeField]
	private ParticleSystem m_LineTrailParticles;
	[SerializeField]
	private ParticleSystem m_SmallCardParticles;
	[SerializeField]
	private ParticleSystem m_SmallCardParticleExplosion;
	[SerializeField]
	private ParticleSystem m_NumberParticleExplosion;

	[SerializeField]
	private ParticleAttractor m_ParticleStreamAttractor;
	[SerializeField]
	private ParticleAttractor m_ParticleBurstAttractor;
	[SerializeField]
	private ParticleAttractor m_ParticleTrailAttractor;

	[SerializeField]
	private List<Transform> m_LineTrailPath = new List<Transform>();

	[SerializeField]
	private Renderer m_RayOfLightWhite;

	[SerializeField]
	private Renderer m_RayOfLightBlue;

	[SerializeField]
	private Renderer m_PayoffDarkenQuadRenderer;

	[SerializeField]
	private Transform m_Pulse;

	[SerializeField]
	private Color m_BlueRayColor;

	[Header("Special Text")]
	[SerializeField]
	protected GameObject m_SpecialUITextContainer;
	[SerializeField]
	protected AlriLix m_TrainSpecialNameSprite;
	[SerializeField]
	protected MeshRenderer m_TrainSpecialNameSpriteMeshRenderer;
	[SerializeField]
	protected AlriLix m_TrainSpecialStatusTextSprite;
	[SerializeField]
	protected MeshRenderer m_TrainSpecialStatusTextSpriteMeshRenderer;
	[SerializeField]
	protected BoxCollider m_SpecialNameBoundCollider;
	[SerializeField]
	protected BoxCollider m_SpecialStatusBoundCollider;

	/// <summary>
	/// Guards the one-time load of the train name image and the status-text atlas, so later calls
	/// only switch sprites.
	/// </summary>
	private bool m_SpecialStatusTextInitialized = false;

	[Header("Audio")]
	[SerializeField]
	private AudioClip m_UpgradeSFX;
	#endregion

	/// <summary>
	/// Instantiated in StartEvolutionPayoff, which subscribes to its white-flash event; OnDestroy
	/// unsubscribes before clearing it.
	/// </summary>
	private CharacterCard m_Card;
	private GameEnums.eTrainIDs m_PlayerTrainId;
	private Tweener m_ShakerTwener;
	private Tweener m_WhiteRayRotationTweener;
	private Tweener m_BlueRayRotationTweener;
	private Tweener m_PulseScaleTweener;
	private Tweener m_TrainUpgradedTweener;
	/// <summary>
	/// Holds only the most recently built sequence, first the payoff and then the particle phase;
	/// OnDestroy kills whatever it holds.
	/// </summary>
	private Sequence m_Sequence;
	private Material m_BlueRayMaterial;
	private Material m_CacheMaterial;
	private Material m_CacheMaterial2;
	private Material m_DarkQuadMaterialCopy;
	private Action m_OnCompleteAction;
	/// <summary>
	/// Real end position of the banner anchor, saved by Init before the anchor is moved to the
	/// start point; ShowTrainUpgradedText tweens the anchor back here.
	/// </summary>
	private Vector3 m_CachedTrainUpgradedEndPos;
	/// <summary>
	/// Its duration is given on each Start call; the ending timer has a fixed duration.
	/// </summary>
	private Timer m_Timer = new Timer(0f, false);
	private Timer m_EndingTimer = new Timer(ENDING_SEQUENCE_DURATION, false);

	#region Unity Methods

	/// <summary>
	/// Timers only advance here, so without this neither timer's OnDone callback would ever fire.
	/// </summary>
	private void Update()
	{
		m_Timer.Update();
		m_EndingTimer.Update();
	}

	private void OnDestroy()
	{
		if (m_ShakerTwener != null)
		{
			m_ShakerTwener.Kill();
			m_ShakerTwener = null;
		}

		if (m_WhiteRayRotationTweener != null)
		{
			m_WhiteRayRotationTweener.Kill();
			m_WhiteRayRotationTweener = null;
		}

		if (m_BlueRayRotationTweener != null)
		{
			m_BlueRayRotationTweener.Kill();
			m_BlueRayRotationTweener = null;
		}

		if (m_PulseScaleTweener != null)
		{
			m_PulseScaleTweener.Kill();
			m_PulseScaleTweener = null;
		}

		if (m_TrainUpgradedTweener != null)
		{
			m_TrainUpgradedTweener.Kill();
			m_TrainUpgradedTweener = null;
		}

		// OnDone is cleared so a pending callback cannot run against objects already being
		// destroyed.
		if (m_Timer != null)
		{
			m_Timer.Stop();
			m_Timer.m_OnDone = null;
		}

		if (m_EndingTimer != null)
		{
			m_EndingTimer.Stop();
			m_EndingTimer.m_OnDone = null;
		}

		if (m_BlueRayMaterial != null)
		{
			Destroy(m_BlueRayMaterial);
			m_BlueRayMaterial = null;
		}
		
		if (m_CacheMaterial != null)
		{
			Destroy(m_CacheMaterial);
			m_CacheMaterial = null;
		}
		if (m_CacheMaterial2 != null)
		{
			Destroy(m_CacheMaterial2);
			m_CacheMaterial2 = null;
		}
		m_OnCompleteAction = null;
		// Unsubscribing keeps the card from calling back into this destroyed component.
		if (m_Card != null)
		{
			m_Card.OnWhiteFlashComplete -= OnWhiteFlashComplete;
		}
		m_Card = null;

		if (m_Sequence != null)
		{
			m_Sequence.Kill();
			m_Sequence = null;
		}
	}

	#endregion

	#region Anim Methods

	/// <summary>
	/// Must run before StartEvolutionPayoff: it stores the train ID the card is built from and
	/// swaps in the material copies the later tweens modify.
	/// </summary>
	public void Init(GameEnums.eTrainIDs id)
	{
		m_PlayerTrainId = id;

		m_Timer.IsHandlingPauseManager = true;
		m_EndingTimer.IsHandlingPauseManager = true;

		// The blue ray copies the white ray's material, so both share its settings and differ only
		// in tint; a fresh instance keeps the tint change off the shared asset.
		m_BlueRayMaterial = new Material(m_RayOfLightWhite.sharedMaterial);
		m_RayOfLightBlue.sharedMaterial = m_BlueRayMaterial;
		m_BlueRayMaterial.SetColor("_TintColor", m_BlueRayColor);

		m_RayOfLightBlue.gameObject.SetActive(false);
		m_RayOfLightWhite.gameObject.SetActive(false);
		m_Pulse.gameObject.SetActive(false);
		// The anchor is parked at the start point so the banner begins offscreen;
		// ShowTrainUpgradedText moves it back to the cached position.
		m_CachedTrainUpgradedEndPos = m_TrainUpgradedEndAnchor.position;
		m_TrainUpgradedEndAnchor.position = m_TrainUpgradedStartAnchor.position;
		m_SpecialUITextContainer.SetActive(false);

		// Clone the material references and assign der local copies since we manipulate the value in a tweener
		m_CacheMaterial = new Material(m_TrainSpecialNameSpriteMeshRenderer.material);
		m_TrainSpecialNameSpriteMeshRenderer.material = m_CacheMaterial;
		m_CacheMaterial2 = new Material(m_TrainSpecialStatusTextSpriteMeshRenderer.material);
		m_TrainSpecialStatusTextSpriteMeshRenderer.material = m_CacheMaterial2;

		// DOColor in StartEvolutionPayoff tweens this copy, so only this renderer darkens.
		m_DarkQuadMaterialCopy = new Material(m_PayoffDarkenQuadRenderer.sharedMaterial);
		m_PayoffDarkenQuadRenderer.sharedMaterial = m_DarkQuadMaterialCopy;
	}

	/// <summary>
	/// Appended steps run one after another, most after a one-second delay; the last step's
	/// completion starts the particle phase.
	/// </summary>
	public void StartEvolutionPayoff()
	{
		CharacterCard prefab = Resources.Load<CharacterCard>("Prefabs/CharacterCard/CharacterCard");
		m_Sequence = DOTween.Sequence();

		m_Card = Instantiate(prefab, m_CardAnchor);
		// Shrinks each axis by 0.25, e.g. a scale of 1 becomes 0.75.
		m_Card.transform.localScale -= Vector3.one * 0.25f;
		m_Card.Initalize(m_PlayerTrainId, false);
		// Rolls the card back one evolution so it first shows the old state; m_Card.Evolve in the
		// white-flash callback later steps it forward.
		m_Card.EvolveTo(m_Card.CurrentEvolution - 1);
		m_Card.transform.localPosition = Vector3.zero;
		m_Card.OnWhiteFlashComplete += OnWhiteFlashComplete;
		m_MissionMap.MissionMapUI.ReparentCard(transform);

		Telemetry.Character_Evolution(m_Card.ID.ToString());

		Color endColor = m_PayoffDarkenQuadRenderer.sharedMaterial.GetColor("_Color");
		endColor.a = DARK_QUAD_TARGET_ALPHA;
		m_Sequence.Append
		(
			m_PayoffDarkenQuadRenderer.sharedMaterial.DOColor(endColor, PAYOFF_CARD_TWEEN_DURATION)
		);

		// The counter text's scale is cached so the shrink-to-zero step can restore it afterwards.
		Vector3 cachedScale = m_MissionMap.MissionMapUI.DefeatedRivalText.m_Text.transform.localScale;

		// Grows the counter to 1.5 times its size, e.g. 1 to 1.5, hiding its shadow as the tween
		// starts.
		m_Sequence.Append
		(
			m_MissionMap.MissionMapUI.DefeatedRivalText.m_Text.transform.DOScale
			(
				cachedScale * 1.50f,
				NUMBER_SCALE_DURATION
			)
			.SetEase(Ease.Linear)
			.SetDelay(1f)
			.OnStart
			(
				delegate
				{
					m_MissionMap.MissionMapUI.DefeatedRivalText.SetShadowActive(false);
				})
		);

		// Takes x and y from the anchor but keeps the explosion's own z.
		Vector3 numberParticleTargetPos = new Vector3(m_NumberCenterAnchor.position.x, m_NumberCenterAnchor.position.y, m_NumberParticleExplosion.transform.position.z);
		// Shrinks the counter to zero, then restores its scale and shadow, sets the text to
		// TotalRivals and fires the number explosion at the anchor.
		m_Sequence.Append
		(
			m_MissionMap.MissionMapUI.DefeatedRivalText.m_Text.transform.DOScale
			(
				Vector3.zero,
				NUMBER_SCALE_DURATION
			)
			.SetEase(Ease.OutExpo)
			.SetDelay(1f)
			.OnComplete
			(
				delegate
				{
					m_MissionMap.MissionMapUI.DefeatedRivalText.m_Text.transform.localScale = cachedScale;
					m_MissionMap.MissionMapUI.DefeatedRivalText.SetShadowActive(true);
					m_MissionMap.MissionMapUI.DefeatedRivalText.SetText(m_MissionMap.MissionMapUI.TotalRivals.ToString());
					m_NumberParticleExplosion.transform.position = numberParticleTargetPos;
					m_NumberParticleExplosion.Play();
				}
			));

		m_Sequence.Append
		(
			m_MissionMap.MissionMapUI.transform
			.DOLocalMoveX(m_UIPanelOffscreeenAnchor.position.x, PAYOFF_CARD_TWEEN_DURATION, false)
			.SetEase(Ease.OutExpo)
			.SetDelay(1f)
		);

		// Drops the card anchor to the on-screen anchor's y with an OutBack overshoot, playing the
		// drop sound as it starts.
		m_Sequence.Append
		(
			m_CardAnchor.transform.DOLocalMoveY(m_CardOnScreenAnchor.position.y, PAYOFF_CARD_TWEEN_DURATION, false)
			.SetEase(Ease.OutBack)
			.SetDelay(1f)
			.OnStart
			(
				delegate
				{
					AudioManager.Instance.PlaySFX("GGT2_CardUpgrade_Update_Card_Drop");
				})
		);

		// A relative move of 0 leaves the card where it is, so this step only waits about a second
		// before its completion starts the particle phase.
		m_Sequence.Append
		(
			m_CardAnchor.transform.DOLocalMoveY(0, 0.5f, false)
			.SetEase(Ease.OutBack)
			.SetDelay(0.5f)
			.SetRelative(true)
			.OnComplete(StartParticleEvolutionSequence)
		);


	}

	/// <summary>
	/// Shows the 'Upgraded' Text
	/// </summary>
	public void ShowTrainUpgradedText()
	{
		SetSpecialStatusTextSprite(SPECIAL_TEXT_SPRITE_EVOLVED);
		ResizeSpecialTexts();

		// Update the render positions to stay in sync with the offscreen positions, solves potentially bug seeing the offscreen text
		m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionTopHorizontal", m_TrainUpgradedEndAnchor.position.x);
		m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionBottomHorizontal", m_TrainUpgradedStartAnchor.position.x);
		m_TrainSpecialStatusTextSpriteMeshRenderer.material.SetFloat("_PositionTopHorizontal", m_TrainUpgradedEndAnchor.position.x);
		m_TrainSpecialStatusTextSpriteMeshRenderer.material.SetFloat("_PositionBottomHorizontal", m_TrainUpgradedStartAnchor.position.x);

		m_SpecialUITextContainer.gameObject.SetActive(true);
		m_TrainUpgradedTweener = m_TrainUpgradedEndAnchor.DOMove(m_CachedTrainUpgradedEndPos, TRAIN_UPGRADED_DURATION)
			.SetEase(Ease.Linear).OnStart(delegate
			{
				AudioManager.Instance.PlaySFX(m_UpgradeSFX);
			});
		
		m_TrainUpgradedSparkles.Play();
		m_TrainUpgradedSparks.Play();

		m_TrainUpgradedTweener.OnComplete(delegate
		{
			m_TrainUpgradedSparkles.Stop();
			m_TrainUpgradedSparks.Stop();
		});

		// While the tween runs, update the uv value positions to pull the text into place
		m_TrainUpgradedTweener.OnUpdate(delegate
		{
			m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionTopHorizontal", m_TrainUpgradedEndAnchor.position.x);
			m_TrainSpecialStatusTextSpriteMeshRenderer.material.SetFloat("_PositionTopHorizontal", m_TrainUpgradedEndAnchor.position.x);
		});
	}

	/// <summary>
	/// Runs when the payoff sequence completes and replaces m_Sequence with a new one for the
	/// transfer from the small UI card to the large card.
	/// </summary>
	protected void StartParticleEvolutionSequence()
	{
		// Attractor target at the large card's x and y, using the explosion's z.
		Vector3 particleAttractorTargetPos = new Vector3(m_Card.transform.position.x, m_Card.transform.position.y, m_SmallCardParticleExplosion.transform.position.z);
		Vector3 smallCardPosition = new Vector3(m_MissionMap.MissionMapUI.Card.transform.position.x, m_MissionMap.MissionMapUI.Card.transform.position.y, m_SmallCardParticles.transform.position.z);

		AudioManager.Instance.PlaySFX("GGT2_CardUpgrade_Update_Twinkle_Pop");

		// The stream starts at the small card, and its attractor sits on the large card to pull
		// particles across.
		m_CardStreamParticles.Play();
		m_CardStreamParticles.transform.position = smallCardPosition;
		m_ParticleStreamAttractor.Enabled = true;
		m_ParticleStreamAttractor.transform.position = particleAttractorTargetPos;

		//	Timers for animations
		const float cardShakerIntensity = 6.5f;
		// Besides its name, this value serves as the small card's shrink duration (4.5 s), and
		// plus 2 s as the large card's growth duration.
		const float smallCardShakerIntensity = 4.5f;
		const float cardWhiteFlashDuration = 5f;
		const float moveToCardTime = 2f;

		m_Card.DoShake(cardShakerIntensity);
		m_Sequence = DOTween.Sequence();
		// Shrinks the small card anchor by 0.15 over 4.5 s; on completion it bursts particles
		// there, hides the UI card and turns on the burst attractor at the large card.
		m_Sequence.Append
		(
			m_SmallCardAnchor.DOScale(-0.15f, smallCardShakerIntensity)
			.SetRelative(true)
			.OnComplete
			(
				delegate
				{
					m_SmallCardParticleExplosion.transform.position = smallCardPosition;
					m_SmallCardParticleExplosion.Play();
					m_MissionMap.MissionMapUI.Card.gameObject.SetActive(false);
					m_ParticleBurstAttractor.transform.position = particleAttractorTargetPos;
					m_ParticleBurstAttractor.Enabled = true;
				}
			)
		);

		// Runs alongside the shrink: the large card grows by 0.25 over 6.5 s after a 2 s delay,
		// ending 8.5 s into the group.
		m_Sequence.Join
		(
			m_Card.transform.DOScale(0.25f, smallCardShakerIntensity + 2f)
			.SetDelay(2f)
			.SetRelative(true)
		);

		// One slot longer than the path list; the extra last slot is filled below.
		Vector3[] lineTrailFirstPath = new Vector3[m_LineTrailPath.Count + 1];
		for (int i = 0; i < m_LineTrailPath.Count; i++)
		{
			lineTrailFirstPath[i] = m_LineTrailPath[i].position;
		}

		//	Set the last position past the screen width far enough so the line trail doesn't reach the end of the screen 
		// before the attractor effect kicks in
		lineTrailFirstPath[lineTrailFirstPath.Length - 1] = particleAttractorTargetPos + Vector3.right * -50f;

		// Alongside the other tweens, the trail attractor follows a Catmull-Rom curve through the
		// points for 4 s after a 1 s delay, starting the trail particles at the small card when it
		// begins.
		m_Sequence.Join
		(
			m_ParticleTrailAttractor.transform
			.DOPath(lineTrailFirstPath, 4f, PathType.CatmullRom)
			.OnStart
			(
				delegate
				{
					m_LineTrailParticles.transform.position = smallCardPosition;
					m_LineTrailParticles.Play();
				}
			)
			.SetDelay(1f)
		);

		m_MissionMap.MissionMapUI.Card.DoShake(cardShakerIntensity);
		// Starts after the joined group ends; after 0.5 s the burst attractor moves to the large
		// card over 2 s, then the card starts a 5 s white flash whose completion event drives
		// OnWhiteFlashComplete.
		m_Sequence.Append
		(
			m_ParticleBurstAttractor.transform.DOMove(particleAttractorTargetPos, moveToCardTime, false)
			.OnComplete
			(
				delegate
				{
					m_Card.StartWhiteFlash(true, cardWhiteFlashDuration);
				}
			).SetDelay(0.5f)
		);
		// A relative move of zero keeps the card in place, so this tween only times the evolve
		// sound 4.5 s after it starts.
		m_Sequence.Join
		(
			m_Card.transform.DOMove(Vector3.zero, 4.5f, false)
			.SetRelative()
			.OnComplete(delegate ()
				{
				AudioManager.Instance.PlaySFX("GGT2_CardUpgrade_Update_Evolve");
				})
		);
	}

	/// <summary>
	/// Does nothing unless the container and both sprites are assigned. The name image and the
	/// language's atlas are loaded once; each call then switches the status sprite to prefix plus
	/// language.
	/// </summary>
	private void SetSpecialStatusTextSprite(string spriteName)
	{
		if (m_SpecialUITextContainer != null && m_TrainSpecialNameSprite != null && m_TrainSpecialStatusTextSprite != null)
		{
			string albumName = LocalizationManager.Instance.Language;
			if (!m_SpecialStatusTextInitialized)
			{
				GenericFunctions.SetTrainNameImage(m_Card.ID, albumName, m_TrainSpecialNameSprite);

				string filepath = "SpriteAtlases/WinEvolveUpgradeAtlas_" + albumName
				                  + "/WinEvolveUpgradeAtlas_" + LocalizationManager.Instance.Language + "Data";
				// If no atlas is found at this path, the existing AtlasData is kept and the sprite
				// switch uses it.
				AlriLixAtlasData cur = Resources.Load<AlriLixAtlasData>(filepath);
				if (cur != null)
				{
					m_TrainSpecialStatusTextSprite.AtlasData = cur;
				}

				m_SpecialStatusTextInitialized = true;
			}

			m_TrainSpecialStatusTextSprite.SwitchSprite(spriteName + albumName);
			m_TrainSpecialNameSpriteMeshRenderer.material.shader = Shader.Find("GoGoLorvolia/Clip Alpha World Text");
			// Vertical bounds of ±400 are set here, while ShowTrainUpgradedText drives the
			// horizontal properties during the reveal.
			m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionTopVertical", 400f);
			m_TrainSpecialNameSpriteMeshRenderer.material.SetFloat("_PositionBottomVertical", -400f);

			m_SpecialUITextContainer.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Resizes / Repositions any gameobjects that exceed the bounding collider box, typically called after sprites are changed
	/// </summary>
	private void ResizeSpecialTexts()
	{
		if (m_SpecialNameBoundCollider != null && m_SpecialStatusBoundCollider != null)
		{
			// Ratio of rendered width to bounding width; only a ratio above 1 shrinks, e.g. a
			// width of 12 in a box of 10 gives 1.2 and a scale of 1 becomes about 0.83. Text is
			// never enlarged.
			float resizeValue = m_TrainSpecialNameSpriteMeshRenderer.bounds.size.x / m_SpecialNameBoundCollider.bounds.size.x;
			if (resizeValue > 1f)
			{
				m_TrainSpecialNameSpriteMeshRenderer.transform.localScale /= resizeValue;
			}

			resizeValue = m_TrainSpecialStatusTextSpriteMeshRenderer.bounds.size.x / m_SpecialStatusBoundCollider.bounds.size.x;
			if (resizeValue > 1f)
			{
				m_TrainSpecialStatusTextSpriteMeshRenderer.transform.localScale /= resizeValue;
			}

			// A negative delta means the name ends left of the box's right edge; subtracting it
			// shifts the name right, e.g. -0.3 moves it +0.3, so right edges line up.
			float delta = m_TrainSpecialNameSpriteMeshRenderer.bounds.max.x - m_SpecialNameBoundCollider.bounds.max.x;
			if (delta < 0)
			{
				m_TrainSpecialNameSpriteMeshRenderer.transform.position -= new Vector3(delta, 0f, 0f);
			}

			// A positive delta means the status text starts right of the box's left edge; it is
			// shifted left until the left edges line up.
			delta = m_TrainSpecialStatusTextSpriteMeshRenderer.bounds.min.x - m_SpecialStatusBoundCollider.bounds.min.x;
			if (delta > 0)
			{
				m_TrainSpecialStatusTextSpriteMeshRenderer.transform.position -= new Vector3(delta, 0f, 0f);
			}
		}
	}
	#endregion

	/// <summary>
	/// Handler for the card's white-flash event. The one-second timer's callback runs the payoff;
	/// m_Card.Evolve comes before PlayEvolutionVOs and TrySavingFoilUpSellCharacter because both
	/// read CurrentEvolution.
	/// </summary>
	private void OnWhiteFlashComplete()
	{
		// Remove white flash after a period of time
		m_Timer.Start(WHITE_FLASH_WAIT_DURATION);
		m_Timer.m_OnDone += delegate
		{
			m_Card.StartWhiteFlash(false, WHITE_FLASH_HIDE_DURATION);
			m_CardStreamParticles.gameObject.SetActive(false);
			m_SmallCardParticleExplosion.gameObject.SetActive(false);
			RotateLightRays();
			m_StarParticles.Play();
			m_StarParticlesBurst.Play();
			m_SparkParticles.Play();
			ScalePulse();
			m_Card.Evolve();
			ShowTrainUpgradedText();
			PlayEvolutionVOs();
			TrySavingFoilUpSellCharacter();
		};
	}

	/// <summary>
	/// Shows the pulse and scales it up 40 times over 1 s, hiding it when done.
	/// </summary>
	private void ScalePulse()
	{
		m_Pulse.gameObject.SetActive(true);
		m_PulseScaleTweener = m_Pulse.DOScale(m_Pulse.localScale * PULSE_SCALE_MULTIPLYER, PULSE_SCALE_DURATION).OnComplete
		(
			delegate
			{
				m_Pulse.gameObject.SetActive(false);
			}
		);
	}

	private void RotateLightRays()
	{
		// Any earlier rotation tweens are killed before new ones start, so the rays are not driven
		// twice.
		m_WhiteRayRotationTweener.Kill();
		m_BlueRayRotationTweener.Kill();

		//	Activate the rays game objects
		m_RayOfLightWhite.gameObject.SetActive(true);
		m_RayOfLightBlue.gameObject.SetActive(true);

		// SetLoops(-1) repeats forever; these tweens stop only when killed in OnDestroy.
		m_WhiteRayRotationTweener = m_RayOfLightWhite.transform.DORotate(FULL_Z_ROTATION, RAY_ROTATION_DURATION, RotateMode.LocalAxisAdd)
		.SetLoops(-1)
		.SetEase(Ease.Linear);

		m_BlueRayRotationTweener = m_RayOfLightBlue.transform.DORotate(-FULL_Z_ROTATION, RAY_ROTATION_DURATION, RotateMode.LocalAxisAdd)
		.SetLoops(-1)
		.SetEase(Ease.Linear);
	}

	/// <summary>
	/// Starts the 2 s ending timer. OnDone is assigned with =, so any earlier handler is replaced;
	/// when it fires, touch input comes back and the main menu action loads additively.
	/// </summary>
	private void OnVOsFinished()
	{
		m_EndingTimer.Start();
		m_EndingTimer.m_OnDone = delegate
		{
			// Re-enable touch
			TouchManager.Instance.IsHandlingTouches = true;

			// Load
			FlowManager.Instance.TriggerAction
			(
				"GO_TO_MAIN_MENU",
				null,
				null,
				LoadSceneMode.Additive
			);
		};
	}

	private void PlayEvolutionVOs()
	{
		// Each branch queues its clips, and only the last clip carries the callback that starts
		// the ending. Any evolution not listed plays the GOLD set.
		switch (m_Card.CurrentEvolution)
		{
		case CharacterCard.eCharacterEvolution.SILVER:
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_SILVER_1");
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_SILVER_2");
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_SILVER_3", 
				delegate(VoiceoverResources.VoiceoverResource obj)
				{
					OnVOsFinished();
				});
			break;
		case CharacterCard.eCharacterEvolution.GOLD:
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_GOLD_1");
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_GOLD_2");
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_GOLD_3", 
				delegate(VoiceoverResources.VoiceoverResource obj)
				{
					OnVOsFinished();
				});
			break;
		case CharacterCard.eCharacterEvolution.FOIL:
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_FOIL_1");
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_FOIL_2", 
				delegate(VoiceoverResources.VoiceoverResource obj)
				{
					OnVOsFinished();
				});
			break;
		default:
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_GOLD_1");
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_GOLD_2");
			VOController.PlayVoiceOverQueuedOnce(
				"CARD_EVOLUTION_GOLD_3", 
				delegate(VoiceoverResources.VoiceoverResource obj)
				{
					OnVOsFinished();
				});
			break;
		}

		// With voiceovers disabled the ending starts straight away rather than waiting for the
		// last clip's callback.
		if (!AudioManager.Instance.IsVOEnabled)
		{
			OnVOsFinished();
		}
	}

	/// <summary>
	/// Only a FOIL evolution saves, storing the character name mapped from the card's ID.
	/// </summary>
	private void TrySavingFoilUpSellCharacter()
	{
		if (m_Card.CurrentEvolution == CharacterCard.eCharacterEvolution.FOIL)
		{
			SaveManager.Instance.Save("FOIL_UPSELL_CHARACTER_NAME",
				GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_Card.ID]);
		}
	}
}

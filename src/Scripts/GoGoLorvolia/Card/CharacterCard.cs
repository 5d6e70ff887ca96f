/*
 * Builds and animates a two-sided character card from a train ID. Initalize loads the character's
 * data and runs setup steps that copy materials, place stat cogs, set textures, names and the lock
 * state, and then apply the evolution tier through EvolveTo. Most renderers get their own material
 * copy, filed in one of three cache lists; these lists later drive the white flash, the colour
 * override, the ramp refresh and destruction in OnDestroy. On MID and HIGH device tiers the static
 * portrait can be swapped for an animated face and background loaded from Resources, gated by
 * ReplaceWithAnimatedCard. DOTween drives the shake, hover, white flash, portrait colourise and
 * the flip, which zooms and rotates the card and, when it completes, saves a flipped flag, plays
 * audio and fades to the animated face.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Character card that displays the stats and graphics of a train character. It contains references to both sides of the card.
/// </summary>
public class CharacterCard : GGTScrollerElement
{
	/// <summary>
	/// Ordered tiers whose integer values SetupMissionMapCardVisuals adds to: COPPER plus 1 gives
	/// SILVER, and FOIL plus 1 falls outside every named value.
	/// </summary>
	public enum eCharacterEvolution
	{
		COPPER,
		SILVER,
		GOLD,
		FOIL
	}

	/// <summary>
	/// NONE matches no case in IncreaseStat or DecreaseStat, so passing it changes nothing and
	/// returns null.
	/// </summary>
	public enum eCharacterStat
	{
		NONE,
		STARTING_SPEED,
		ACCELERATION,
		BOOST
	}

	/// <summary>
	/// Pairs the empty-slot cog and the filled cog for one stat slot. SetupStatVisuals places both
	/// at the same position, IncreaseStat and DecreaseStat toggle only the filled one, and HideStat
	/// hides both.
	/// </summary>
	[Serializable]
	public class CogStat
	{
		public Renderer EmptyCog { get { return m_EmptyCog; } }
		public Renderer StatCog { get { return m_StatCog; } }

		[SerializeField]
		protected Renderer m_EmptyCog;
		[SerializeField]
		protected Renderer m_StatCog;

		public void HideStat()
		{
			m_EmptyCog.gameObject.SetActive(false);
			m_StatCog.gameObject.SetActive(false);
		}
	}

	[SerializeField]
	protected CharacterCard.eCharacterEvolution m_EditorCharacterEvolution = CharacterCard.eCharacterEvolution.FOIL; //WARNING THIS IS FOR THE EDITOR ONLY
	[Header("Editor Only")]
	[SerializeField]
	protected bool m_OverrideEvolutionEditor = false; //WARNING THIS IS FOR THE EDITOR ONLY
	
	//Anchors
	[Header("Anchors")]
	[SerializeField]
	protected Transform m_StartingSpeedStatAnchor;
	[SerializeField]
	protected Transform m_AccelerationStatAnchor;
	[SerializeField]
	protected Transform m_BoostStatAnchor;
	[SerializeField]
	protected Transform m_AnimatedTrainSpawnAnchor; //Internal used for the instantiation of the character animated icon
	[SerializeField]
	protected Transform m_AnimatedBackgroundSpawnAnchor;//Internal used for the instantiation of the character animated background icon
	[SerializeField]
	protected Transform m_CogSpacingLeftAnchor;
	[SerializeField]
	protected Transform m_CogSpacingRightAnchor;
	[SerializeField]
	protected Transform m_LeftLimitAnchor;
	[SerializeField]
	protected Transform m_RightLimitAnchor;
	
	//Textures
    [SerializeField]
	protected List<Transform> m_CardCorners = new List<Transform>();
	[SerializeField]
	protected List<Transform> m_DecorationBars = new List<Transform>();
	[Header("Transform References")]
	[SerializeField]
	protected Transform m_CogProgressionRotatingGear;
	[Header("Textures")]
	[SerializeField]
	protected Texture m_LockKeyTexture;
	
	//Materials
	[Header("Materials")]
	[SerializeField]
	protected Material m_LockKeyMaterial;
	[SerializeField]
	protected Material m_GrayscaleMaterial;
	[SerializeField]
	protected Material m_MetalGrayscaleMaterial; //The default copper shader, also serves as the base for colorizing the metal shaders
	[SerializeField]
	protected Material m_SilverGrayScaleMaterial;
	[SerializeField]
	protected Material m_GoldGrayScaleMaterial;
	[SerializeField]
	protected Material m_RainbowCharacterMaterial;
	[SerializeField]
	protected Material m_RainbowCornerMaterial;
	[SerializeField]
	protected Material m_RainbowBorderMaterial;
	[SerializeField]
	protected Material m_RainbowStatsMaterial;
	[SerializeField]
	protected Material m_RainbowScrewsMaterial;

	//Card Shadows
	[Header("Card Shadows")]
	[SerializeField]
	protected Transform m_NormalShadows;
	[SerializeField]
	protected Transform m_UpgradeShadows;

	//Card Icon Sprites
	[Header("Card Icon Sprites")]
	[SerializeField]
	protected AlriLix m_BoostTypeSprite;
	[SerializeField]
	protected AlriLix m_BoostTypeOLSprite;
	[SerializeField]
	protected Renderer m_CardStatBackgroundRenderer;

	/// <summary>
	/// Shader property names written into the material copies. The CharacterCard shader found at
	/// CHARACTER_CARD_SHADER_PATH takes the picture in _GrayscaleTexture, as ChangeToMetalShader
	/// shows.
	/// </summary>
	protected const string RAMP_TEXTURE_PROPERTY = "_RampTexture";
	protected const string CHARACTER_PICTURE_TEXTURE_PROPERTY = "_GrayscaleTexture";
	protected const string MAIN_TEX_TEXTURE_PROPERTY = "_MainTex";
	protected const string CHARACTER_CARD_SHADER_PATH = "GoGoLorvolia/Card/CharacterCard";
	protected const string STRING_STHOMAS = "S.Lorvolia";
	protected const string STRING_STREAMLINE_LORVOLIA = "StreamlineLorvolia";
	/// <summary>
	/// {0} appears twice and is filled by InstantiateAnimatedFace with the character name after its
	/// spaces are removed.
	/// </summary>
	protected const string CHARACTER_ANIMATED_FACE_PREFAB_PATH = "SpriteAtlases/Animated/Cards/Card_{0}@1x/Prefab/Card_{0}@1x";
	protected const string CHARACTER_ANIMATED_BACKGROUND_PATH = "SpriteAtlases/Animated/Cards/Card_Background/Prefab/Card_Background";

	protected const string BOOST_TYPE_NAME_PREFIX_HIGH_RESOLUTION = "High_";
	/// <summary>
	/// SwitchBoostTypeSprite builds sprite names as this prefix plus the boost asset name, and adds
	/// the suffix for the outline sprite.
	/// </summary>
	protected const string BOOST_TYPE_NAME_PREFIX = "Card";
	protected const string BOOST_TYPE_NAME_SUFFIX = "_OL";

	private const float CARD_LOCK_SHAKE_INTERVAL = 20.0f;
	private const float CARD_COLORIZE_SPEED = 5.0f;
	/// <summary>
	/// Local z distance that FlipStart pulls the card toward negative z for the whole flip;
	/// OnFlipComplete adds it back.
	/// </summary>
	private const float CARD_FLIP_Z_ADJUST = 200.0f;
	private const float CARD_FLIP_SPEED = 0.8f;
	private const float CARD_FLIP_DELAY = 0.5f;
	/// <summary>
	/// Zoom factors for the flip on IPAD and on other devices. Both are 1.35, so the zoom is the
	/// same either way, and only x and y scale are multiplied.
	/// </summary>
	private const float CARD_ZOOM_SCALE_IPAD = 1.35f;
	private const float CARD_ZOOM_SCALE_IPHONE = 1.35f;
	private const float CARD_ZOOM_DURATION = 0.35f;
	private const float CARD_STAMP_DOWN_DURATION = 0.01f;
	private const float CARD_SHAKE_STRENGTH = 3.2f;
	private const int CARD_SHAKE_VIBRATO = 30;
	private const float MISSION_MAP_CARD_HIGHLIGHT_TEXTURE_SCALE = 0.01f;
	private const float CARD_FACE_FADE_TIME = 0.5f;

    //Renderers
	[Header("Renderers")]
	[SerializeField]
	protected List<Renderer> m_CardMainColorRenderers = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_CardOffColorRenderers = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_EmptyCogRenderers = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_IconsRenderers = new List<Renderer>();
	[Header("Icon Renderers")]
	[SerializeField]
	protected Renderer m_StartingSpeedIconRenderer;
	[SerializeField]
	protected Renderer m_AccelerationIconRenderer;
	[SerializeField]
	protected Renderer m_BoostIconRenderer;
	[SerializeField]
	protected Renderer m_CharacterPictureRenderer;
	[SerializeField]
	protected Renderer m_CardBackCharacterPortrait;
	[SerializeField]
	protected List<Renderer> m_CardEvolutionColorRenderers = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_LockedKeyColorRenderers = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_MetalMainColorRenderers = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_MetalOffColorRenderers = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_MetalEvolutionColorRenderers = new List<Renderer>();
	[SerializeField]
	protected Transform m_StartingSpeedIconRendererParent;
	[SerializeField]
	protected Transform m_AccelerationIconRendererParent;
	[SerializeField]
	protected Transform m_BoostIconRendererParent;
	
	[Header("Rainbow Renderers")]
	[SerializeField]
	protected List<Renderer> m_RainbowCorners = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_RainbowBorders = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_RainbowStats = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_RainbowScrews = new List<Renderer>();

	//Gear Progression
	[Header("Gear Progression")]
	[SerializeField]
	protected GearProgression m_GearProgression;

	[SerializeField]
	[Header("Specific Renderers")]
	protected List<Renderer> m_CardNameRenderers = new List<Renderer>();
	[SerializeField]
	protected List<Renderer> m_MetalOffColorToEvolutionRenderers = new List<Renderer>();

	//Stat Renderers
	[Header("Stat Renderers")]
	[SerializeField]
	protected List<CogStat> m_StartingSpeedCogStats = new List<CogStat>();
	[SerializeField]
	protected List<CogStat> m_AccelerationCogStats = new List<CogStat>();
	[SerializeField]
	protected List<CogStat> m_BoostCogStats = new List<CogStat>();

	//Cog Prefabs
	[SerializeField]
	protected GameObject m_EmptyCogPrefab;
	[SerializeField]
	protected GameObject m_BoostArrow;
	[SerializeField]
	protected GameObject m_AccelerationArrow;
	[SerializeField]
	protected GameObject m_InitialBoostArrow;

	//Text
	[SerializeField]
	protected TextMesh m_CharacterNameTextMesh;
	[SerializeField]
	protected TextMesh m_CharacterNameTextMeshShadow;
	[SerializeField]
	protected Renderer m_CharacterNameTextMeshRenderer;
	[SerializeField]
	protected Renderer m_CharacterNameTextMeshShadowRenderer;
	[SerializeField]
	protected TextMesh m_CharacterNameTextMesh_Back;
	[SerializeField]
	protected TextMesh m_CharacterNameTextMeshShadow_Back;
	[SerializeField]
	protected Renderer m_CharacterNameTextMeshRenderer_Back;
	[SerializeField]
	protected Renderer m_CharacterNameTextMeshShadowRenderer_Back;

	//Trophy
	[Header("Trophy")]
	[SerializeField]
	protected List<GameObject> m_ToHideForTrophy;
	[SerializeField]
	protected GameObject m_TrophyVisual;
	[SerializeField]
	protected Renderer m_TrophyRenderer;

	//Card Highlight
	[Header("Card Highlight VFX")]
	[SerializeField]
	protected Renderer m_CardHighlight;

	//Card Reveal VFX
	[Header("Card Reveal VFX")]
	[SerializeField]
	protected GameObject m_GearOnFlipCard;
	[SerializeField]
	protected GameObject m_KeyOnLockedCard;
	[SerializeField]
	protected GameObject m_KeyOnLockedCardBG;
    
    //Trial
    [SerializeField]
    [Header("Trial")]
    protected Transform m_TrialContainer;
    /// <summary>
    /// Created from Resources the first time a trial card is initialised, then reused on later
    /// Initalize calls.
    /// </summary>
    protected TrialTag m_TrialTag;

	public GearProgression GearProgression { get { return m_GearProgression; } }

	/// <summary>
	/// The handler is removed before it is added, so a handler subscribed twice is held once and
	/// runs once per completed fade to white.
	/// </summary>
	public event Action OnWhiteFlashComplete
	{
		add
		{
			m_OnWhiteFlashComplete -= value;
			m_OnWhiteFlashComplete += value;
		}
		remove
		{
			m_OnWhiteFlashComplete -= value;
		}
	}
		
	public GameEnums.eTrainIDs ID { get { return m_ID; } }
	public CharacterCard.eCharacterEvolution CurrentEvolution { get { return m_CurrentEvolution; } }

	/// <summary>
	/// Stored by AdjustFlippedCard and read by FlipStart, which applies it twice on x.
	/// </summary>
	protected float m_FlipXAdjustment;
	protected Material m_AnimatedCharacterMaterial;
	protected Material m_BackgroundAnimatedSpritesMaterial;
	protected Material m_EmptyStatCogMaterial;
	protected Texture m_EvolutionRampTexture;
	protected CharactersScriptableObject.CharacterScriptableObjectData m_CharacterScriptableObjectData;
	protected CharacterDatas.CharacterData m_CharacterData;
	protected Animation m_AnimatedFaceIcon;
	protected Animation m_AnimatedBackground;
	/// <summary>
	/// 0 means no flash and 1 means full white. StartWhiteFlash tweens it, and UpdateWhiteFlash
	/// pushes it into the materials.
	/// </summary>
	protected float m_WhiteFlashRatio = 0.0f;
	protected Tweener m_WhiteFlashTweener;
	protected Tweener m_ShakerTweener;
	protected Tweener m_CardColorizeTween;
	protected Tweener m_IconFadeTween;
	protected Sequence m_HoverSequence;
	protected Sequence m_CardFlipSequence;
	protected Action m_OnWhiteFlashComplete;
	protected Action m_OnCardFlipEnded;
	protected CharacterCard.eCharacterEvolution m_CurrentEvolution;
	protected GameEnums.eTrainIDs m_ID;
	protected Material m_CopperMaterialCopy;
	protected Material m_SilverMaterialCopy;
	protected Material m_GoldMaterialCopy;
	protected Material m_RainbowCharacterMaterialCopy;
	protected Material m_RainbowCornerMaterialCopy;
	protected Material m_RainbowBorderMaterialCopy;
	protected Material m_RainbowStatsMaterialCopy;
	protected Material m_RainbowScrewsMaterailCopy;
	protected Material m_FullFaceMaterialCopy;
	/// <summary>
	/// Per-card opaque material copies. They take the colour override and the white flash, are
	/// destroyed in OnDestroy and are handed to m_OverrideMaterials at the end of Initalize.
	/// </summary>
	protected List<Material> m_CachedMaterials = new List<Material>();
	/// <summary>
	/// Copies whose ramp follows the evolution tier; RefreshEvolutionRampTextures rewrites their
	/// ramp. Like m_CachedMaterials, they take the colour override and the white flash.
	/// </summary>
	protected List<Material> m_CachedEvolutionMaterials = new List<Material>();
	/// <summary>
	/// Copies that fade out during the white flash through _Alpha instead of turning white;
	/// SetColorOverride does not touch them.
	/// </summary>
	protected List<Material> m_CachedTransparentMaterials = new List<Material>();
	/// <summary>
	/// Sprites found under the instantiated animated background and face. Each group shares one
	/// material, and SetColorOverride tints them through their own color.
	/// </summary>
	protected List<AlriLix> m_BackgroundAnimatedSprites = new List<AlriLix>();
	protected List<AlriLix> m_AnimatedSprites = new List<AlriLix>();
	protected bool m_IsUnlocked;
	/// <summary>
	/// True only while Initalize runs. ReplaceWithAnimatedCard reads it to hold back the animated
	/// face during setup.
	/// </summary>
	protected bool m_IsInitializing;
	/// <summary>
	/// Set by ShowCardBack and cleared when a flip completes. During initialisation it blocks the
	/// animated face in the non-evolve views.
	/// </summary>
	protected bool m_BackShown;

	/// <summary>
	/// Each frame the world x of both limit anchors is written into the background sprite material,
	/// so _PositionLeft and _PositionRight follow the card as it moves.
	/// </summary>
	protected virtual void Update()
	{
		if(m_BackgroundAnimatedSpritesMaterial != null)
		{
			if(m_LeftLimitAnchor != null)
			{
				m_BackgroundAnimatedSpritesMaterial.SetFloat("_PositionLeft", m_LeftLimitAnchor.position.x);
			}
			if(m_RightLimitAnchor != null)
			{
				m_BackgroundAnimatedSpritesMaterial.SetFloat("_PositionRight", m_RightLimitAnchor.position.x);
			}
		}
	}

	/// <summary>
	/// Tears down what Initalize and later calls created. It runs base cleanup first, then destroys
	/// every material copy in the three cache lists, kills and nulls all tweens and sequences,
	/// destroys the rainbow copies, and destroys the instantiated animated face and background
	/// together with their shared materials.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		CleanUp();

		//Destroying materials
		for(int i = 0; i < m_CachedMaterials.Count; ++i)
		{
			Material material = m_CachedMaterials[i];
			if(material != null)
			{
				Destroy(material);
				material = null;
			}
		}

		m_CachedMaterials.Clear();

		for(int i = 0; i < m_CachedEvolutionMaterials.Count; ++i)
		{
			Material material = m_CachedEvolutionMaterials[i];
			if(material != null)
			{
				Destroy(material);
				material = null;
			}
		}

		m_CachedEvolutionMaterials.Clear();

		for(int i = 0; i < m_CachedTransparentMaterials.Count; ++i)
		{
			Material material = m_CachedTransparentMaterials[i];
			if(material != null)
			{
				Destroy(material);
				material = null;
			}
		}

		m_CachedTransparentMaterials.Clear();

		if(m_HoverSequence != null)
		{
			m_HoverSequence.Kill();
			m_HoverSequence = null;
		}

		if(m_CardFlipSequence != null)
		{
			m_CardFlipSequence.Kill();
			m_CardFlipSequence = null;
		}

		if(m_ShakerTweener != null)
		{
			m_ShakerTweener.Kill();
			m_ShakerTweener = null;
		}

		if(m_WhiteFlashTweener != null)
		{
			m_WhiteFlashTweener.Kill();
			m_WhiteFlashTweener = null;
		}

		if(m_CardColorizeTween != null)
		{
			m_CardColorizeTween.Kill();
			m_CardColorizeTween = null;
		}

		if(m_IconFadeTween != null)
		{
			m_IconFadeTween.Kill();
			m_IconFadeTween = null;
		}

		DestroyRainbowMaterials();
		m_BackgroundAnimatedSprites.Clear();
		m_AnimatedSprites.Clear();

		//Destroying dynamically instantiate game objects
		if(m_AnimatedFaceIcon != null)
		{
			Destroy(m_AnimatedFaceIcon.gameObject);
			m_AnimatedFaceIcon = null;
		}

		if(m_AnimatedBackground != null)
		{
			Destroy(m_AnimatedBackground.gameObject);
			m_AnimatedBackground = null;
		}

		if(m_BackgroundAnimatedSpritesMaterial != null)
		{
			Destroy(m_BackgroundAnimatedSpritesMaterial);
			m_BackgroundAnimatedSpritesMaterial = null;
		}

		if(m_AnimatedCharacterMaterial != null)
		{
			Destroy(m_AnimatedCharacterMaterial);
			m_AnimatedCharacterMaterial = null;
		}
	}

	/// <summary>
	/// Must run before the other public calls, because they read m_CharacterData and
	/// m_CharacterScriptableObjectData, which are set here. While it runs, m_IsInitializing is
	/// true, which limits ReplaceWithAnimatedCard.
	/// </summary>
	public virtual void Initalize(GameEnums.eTrainIDs id, bool showTrial = false)
	{
		m_IsInitializing = true;

		m_CharacterScriptableObjectData = ApplicationServices.Instance.CharactersService.CharacterScriptableObject.GetData(id);
        // A trial card gets a TrialTag, created on first use and reused after that. It is parented
        // to m_TrialContainer with zeroed local position and rotation and unit scale. It must
        // exist before SetupTextureVisuals copies its materials.
        if (showTrial)
        {
            if (m_TrialTag == null)
            {
                m_TrialTag = Instantiate(Resources.Load<TrialTag>("Prefabs/CharacterCard/TrialTag"));
            }

            if (m_TrialTag != null)
            {
                m_TrialTag.transform.parent = m_TrialContainer;
                m_TrialTag.transform.localPosition = Vector3.zero;
                m_TrialTag.transform.localEulerAngles = Vector3.zero;
                m_TrialTag.transform.localScale = Vector3.one;
            }

            m_TrialContainer.gameObject.SetActive(true);
        }
        else
        {
            m_TrialContainer.gameObject.SetActive(false);
        }
		// The fallback to LORVOLIA applies only to the scriptable data; m_CharacterData and m_ID
		// still use the requested id.
		if(m_CharacterScriptableObjectData == null)
		{
			m_CharacterScriptableObjectData = ApplicationServices.Instance.CharactersService.CharacterScriptableObject.GetData(GameEnums.eTrainIDs.LORVOLIA);
		}
		m_CharacterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(id);
		// Loaded before any setup step reads stats, cog pieces or progression from it.
		m_CharacterData.LoadAll();
		m_ID = id;

		// Order matters. m_ID must be set before the boost sprite lookup. The tier and rainbow
		// copies must exist before EvolveTo uses them. The evolution ramp must be loaded before
		// the texture and gear setup read it.
		SwitchBoostTypeSprite();
		CopyEvolutionMaterials();
		SetEvolutionRampTextures();
		SetupStatVisuals();
		SetupTextureVisuals();
		SetupGearProgressionCog();
		SetupTextMeshes();
		// Runs after SetupTextureVisuals because it greys or colourises m_FullFaceMaterialCopy,
		// which is created there.
		SetupCardLocked(showTrial);
		EvolveTo(CharactersService.GetCharacterEvolution(m_CharacterData.CogPiecesCollected));
		if(m_CardHighlight != null)
		{
			m_CardHighlight.gameObject.SetActive(false);
		}

		//Let the material handler class to override all these materials to avoid confusion
		m_OverrideMaterials.AddRange(m_CachedMaterials);
		m_OverrideMaterials.AddRange(m_CachedEvolutionMaterials);
		m_OverrideMaterials.AddRange(m_CachedTransparentMaterials);

		m_IsInitializing = false;
	}

	/// <summary>
	/// Adds one filled cog to the stat, writes the new count back into m_CharacterData, and returns
	/// the transform of the cog it showed. It returns null when nothing was shown: at the maximum,
	/// when no slot is left, when the slot entry is null, or for NONE.
	/// </summary>
	public virtual Transform IncreaseStat(CharacterCard.eCharacterStat stat)
	{
		Transform increasedCog = null;

		// Example: current 2, max 4 and five slots give newStat 3, show cogStats[2] and return 3.
		// At current 4, newStat 5 exceeds the max, so 4 comes back unchanged.
		Func<int, int, List<CogStat>, int> incrementCurrentStat = (currentCogs, maxCogs, cogStats) =>
		{
			int increment = 1;
			int newStat = currentCogs + increment;
			if(newStat <= maxCogs)
			{
				if(newStat <= cogStats.Count)
				{
					currentCogs = newStat;
					if(cogStats[newStat-1] != null)
					{
						cogStats[newStat-1].StatCog.gameObject.SetActive(true);
						increasedCog = cogStats[newStat-1].StatCog.transform;
					}
				}
			}

			return currentCogs;
		};

		switch(stat)
		{
			case CharacterCard.eCharacterStat.STARTING_SPEED:
				m_CharacterData.CurrentStartingSpeedStat = incrementCurrentStat(m_CharacterData.CurrentStartingSpeedStat, m_CharacterScriptableObjectData.MaximumStartingSpeedStat, m_StartingSpeedCogStats);
			break;
			case CharacterCard.eCharacterStat.ACCELERATION:
				m_CharacterData.CurrentAccelerationStat = incrementCurrentStat(m_CharacterData.CurrentAccelerationStat, m_CharacterScriptableObjectData.MaximumAccelerationStat, m_AccelerationCogStats);
			break;
			case CharacterCard.eCharacterStat.BOOST:
				m_CharacterData.CurrentBoostStat = incrementCurrentStat(m_CharacterData.CurrentBoostStat, m_CharacterScriptableObjectData.MaximumBoostStat, m_BoostCogStats);
			break;
		}

		return increasedCog;
	}

	/// <summary>
	/// Removes the highest filled cog from the stat, writes the lowered count back, and returns the
	/// hidden cog's transform. It returns null when the count is already 0 or for NONE.
	/// </summary>
	public virtual Transform DecreaseStat(CharacterCard.eCharacterStat stat)
	{
		Transform decreasedCog = null;

		// Example: current 3 gives newStat 2, which hides cogStats[2] (the third slot) and returns
		// 2. Current 0 gives −1, so the count stays 0.
		Func<int, List<CogStat>, int> decrementCurrentStat = (currentCogs, cogSats) =>
		{
			int decrement = 1;
			int newStat = currentCogs - decrement;
			if(newStat >= 0)
			{
				if(newStat <= cogSats.Count)
				{
					currentCogs = newStat;
					if(cogSats[newStat] != null)
					{
						cogSats[newStat].StatCog.gameObject.SetActive(false);
						decreasedCog = cogSats[newStat].StatCog.transform;
					}
				}
			}

			return currentCogs;
		};

		switch(stat)
		{
			case CharacterCard.eCharacterStat.STARTING_SPEED:
				m_CharacterData.CurrentStartingSpeedStat = decrementCurrentStat(m_CharacterData.CurrentStartingSpeedStat, m_StartingSpeedCogStats);
			break;
			case CharacterCard.eCharacterStat.ACCELERATION:
				m_CharacterData.CurrentAccelerationStat = decrementCurrentStat(m_CharacterData.CurrentAccelerationStat, m_AccelerationCogStats);
			break;
			case CharacterCard.eCharacterStat.BOOST:
				m_CharacterData.CurrentBoostStat = decrementCurrentStat(m_CharacterData.CurrentBoostStat, m_BoostCogStats);
			break;
		}

		return decreasedCog;
	}

	public virtual void ShowCardCorners(bool isActive)
	{
		for(int i = 0; i < m_CardCorners.Count; i++)
		{
			m_CardCorners[i].gameObject.SetActive(isActive);
		}
	}

	public virtual void ShowCardDecorations(bool isActive)
	{
		for(int i = 0; i < m_DecorationBars.Count; i++)
		{
			m_DecorationBars[i].gameObject.SetActive(isActive);
		}
	}

	public virtual void ShowCogProgressionRotatingGear(bool isActive)
	{
		if(m_CogProgressionRotatingGear != null)
		{
			m_CogProgressionRotatingGear.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Animates m_WhiteFlashRatio to 1 (toward white) or 0 (back) over duration seconds, calling
	/// UpdateWhiteFlash on each step. A new call kills the running flash, so the ratio continues
	/// from wherever it stopped.
	/// </summary>
	public void StartWhiteFlash(bool fadeToWhite, float duration = 3f)
	{
		// Sets the override colour to white on the opaque and evolution copies first, so the
		// rising _ColorOverrideAlpha blends them toward white.
		SetColorOverride(1.0f, 1.0f, 1.0f);

		float newRatio = fadeToWhite ? 1.0f : 0.0f;
		if(m_WhiteFlashTweener != null)
		{
			m_WhiteFlashTweener.Kill();
		}
		m_WhiteFlashTweener = DOTween.To(() => m_WhiteFlashRatio,
			x => { m_WhiteFlashRatio = x; }, 
			newRatio, duration)
			.OnUpdate(()=>
			{
				UpdateWhiteFlash();
			});

		// The completion event is raised only for a fade to white; fading back finishes without
		// it.
		m_WhiteFlashTweener.OnComplete(()=>
		{
			if(fadeToWhite)
			{
				m_OnWhiteFlashComplete();
			}
		});
	}

	/// <summary>
	/// Hides the animated face and background while the rotation shake runs (TryToggleAnimatedCard
	/// shows the static picture instead). OnComplete restores them before calling onComplete.
	/// Strength 20, vibrato 15 and randomness 10 are fixed, with fade-out on.
	/// </summary>
	public void DoShake(float duration, Action onComplete = null)
	{
		TryToggleAnimatedCard(false);
		m_ShakerTweener = base.transform.DOShakeRotation(duration, 20.0f, 15, 10f, true).OnComplete(()=>
		{
			TryToggleAnimatedCard(true);
			if(onComplete != null)
			{
				onComplete();
			}
		});
	}


	/// <summary>
	/// Builds a looping sway whose targets are all taken from the transform when the sequence is
	/// built, not as it moves.
	/// </summary>
	public void DoHover(float horizontal, float vertical, float angle, float duration, int cycles)
	{
		UnityEngine.Vector3 defaultPos = base.transform.position;
		UnityEngine.Vector3 defaultRot = base.transform.rotation.eulerAngles;
		float shakeDivider = 3;
		if(m_HoverSequence != null)
		{
			m_HoverSequence.Kill();
		}
		// Example: horizontal 1, angle 5, duration 3. The card moves to x−1 and +5° in 1 s, then
		// to x+2 and −10° from the start in 2 s, then back to the start in 1 s. That is 4 s per
		// loop, repeated cycles times.
		m_HoverSequence = DOTween.Sequence()
			.Append(base.transform.DOMove(base.transform.position + new UnityEngine.Vector3(-horizontal, 0, 0), duration / shakeDivider, false).SetEase(Ease.Linear))
            .Join(base.transform.DORotate(base.transform.rotation.eulerAngles + new Vector3(0, 0, angle), duration / shakeDivider, RotateMode.Fast).SetEase(Ease.Linear))
            .Append(base.transform.DOMove(base.transform.position + new UnityEngine.Vector3(horizontal * 2, 0, 0), (duration / shakeDivider) * 2, false).SetEase(Ease.Linear))
            .Join(base.transform.DORotate(base.transform.rotation.eulerAngles + new Vector3(0, 0, -angle*2f), (duration / shakeDivider) * 2, RotateMode.Fast).SetEase(Ease.Linear))
            .Append(base.transform.DOMove(defaultPos, duration / shakeDivider).SetEase(Ease.Linear))
			.Join(base.transform.DORotate(defaultRot, duration / shakeDivider, RotateMode.Fast).SetEase(Ease.Linear))
			.SetLoops(cycles);
	}

	/// <summary>
	/// Reads the tier again from the character data, applies it, and forces the animated face on
	/// MID and HIGH devices, skipping the initialisation and view checks.
	/// </summary>
	public void Evolve()
	{
		EvolveTo(GetCurrentCharacterEvolution());
		ReplaceWithAnimatedCard(true);
	}

	/// <summary>
	/// Sets m_CurrentEvolution from the character data and loads its ramp into
	/// m_EvolutionRampTexture for the texture and gear setup.
	/// </summary>
	public void SetEvolutionRampTextures()
	{
		m_CurrentEvolution = GetCurrentCharacterEvolution();
		LoadEvolutionRampTexture();
	}

	public CharacterCard.eCharacterEvolution GetCurrentCharacterEvolution()
	{
		return m_CharacterData.GetCurrentCharacterEvolution();
	}
	
	/// <summary>
	/// Re-syncs the filled cogs with the stored counts: slot i shows when i is below the count, so
	/// a count of 2 shows slots 0 and 1. Empty cogs, icons and arrows are left as they were.
	/// </summary>
	public void RefreshStatVisuals()
	{
		for(int i = 0; i < m_StartingSpeedCogStats.Count; i++)
		{
			m_StartingSpeedCogStats[i].StatCog.gameObject.SetActive((i < m_CharacterData.CurrentStartingSpeedStat));
		}
		
		for(int i = 0; i < m_AccelerationCogStats.Count; i++)
		{
			m_AccelerationCogStats[i].StatCog.gameObject.SetActive((i < m_CharacterData.CurrentAccelerationStat));
		}
		
		for(int i = 0; i < m_BoostCogStats.Count; i++)
		{
			m_BoostCogStats[i].StatCog.gameObject.SetActive((i < m_CharacterData.CurrentBoostStat));
		}
	}

	/// <summary>
	/// Applies the shared disabled scroller colour at 0.65 strength through SetOverrideColor.
	/// </summary>
	public void GreyOutCard(float ratio = 0.65f, float r = 0.5f, float g = 0.5f, float b = 0.5f)
	{
		SetOverrideColor(GameConstants.ColorRelated.SCROLLER_ITEM_DISABLED_COLOR, 0.65f);
	}

	/// <summary>
	/// Acts only while highlighted, clearing the override to white at strength 0.
	/// </summary>
	public void RefreshColorOverride()
	{
		if(m_IsCardHighlighted)
		{
			SetOverrideColor(Color.white, 0);
		}
	}

	/// <summary>
	/// Extends the base override to the animated background and face materials and to the gear
	/// progression, each only when present.
	/// </summary>
	public override void SetOverrideColor(Color color, float overrideValue)
	{
		base.SetOverrideColor(color, overrideValue);

		if(m_BackgroundAnimatedSpritesMaterial != null)
		{
			m_BackgroundAnimatedSpritesMaterial.SetColor("_ColorOverride", color);
			m_BackgroundAnimatedSpritesMaterial.SetFloat("_ColorOverrideAlpha", overrideValue);
		}
		if(m_AnimatedCharacterMaterial != null)
		{
			m_AnimatedCharacterMaterial.SetColor("_ColorOverride", color);
			m_AnimatedCharacterMaterial.SetFloat("_ColorOverrideAlpha", overrideValue);
		}
		if(m_GearProgression != null)
		{
			m_GearProgression.SetOverrideColor(color, overrideValue);
		}
	}

	/// <summary>
	/// Turns the card 180° about local y, relative to its current rotation, so two calls bring the
	/// face back; m_BackShown stays true in both cases.
	/// </summary>
	public void ShowCardBack()
	{
		Vector3 newRotation = base.transform.localRotation.eulerAngles + new UnityEngine.Vector3(0, 180, 0);
		base.transform.localEulerAngles = newRotation;
		m_BackShown = true;
	}

	/// <summary>
	/// Example: adjustment 5 moves a face card +10 on local x and a back card −10, and the raw 5 is
	/// stored for FlipStart.
	/// </summary>
	public void AdjustFlippedCard(float adjustmentX, bool isFace)
	{
		m_FlipXAdjustment = adjustmentX; //To be used in the animation
		base.transform.localPosition = base.transform.localPosition + (isFace ? new Vector3(adjustmentX * 2, 0, 0) : new Vector3(-adjustmentX * 2, 0, 0));     //we need double the adjustment on the card so it gets really to the camera

	}

	/// <summary>
	/// Stores onFlipEnded for OnFlipComplete and starts the flip sequence, killing any running one.
	/// The card should be showing its back, as ShowCardBack or SetupCardLocked leave it.
	/// </summary>
	public void FlipStart(Vector3 zoomPosition, Action onFlipEnded = null, CardCollectionView cardCollectionView = null)
	{
		m_OnCardFlipEnded = onFlipEnded;
		// Brings the card forward for the whole flip. Example: local z 0 becomes −200, and
		// OnFlipComplete returns it to 0.
		base.transform.localPosition = base.transform.localPosition - new Vector3(0, 0, CARD_FLIP_Z_ADJUST);
		
		if(m_CardFlipSequence != null)
		{
			m_CardFlipSequence.Kill();
		}

		// Only the x and y of flipPosition are used, added to the current local position in the
		// zoom step. Example: adjustment 5 and zoomPosition (10,4,0) give (20,4,0), so a card at
		// (0,0,−200) zooms to (20,4,−200). unflipPosition is taken after the z push and keeps −200
		// until completion.
		UnityEngine.Vector3 flipPosition = zoomPosition + new Vector3(m_FlipXAdjustment * 2, 0, 0); //Do double adjustment to get to the camera
		UnityEngine.Vector3 unflipPosition = base.transform.localPosition + new Vector3(m_FlipXAdjustment * 2, 0, 0);
		Vector3 localScale = base.transform.localScale;
		float cameraZoomAmount = GenericFunctions.DeviceType == GameEnums.eDeviceType.IPAD ? CARD_ZOOM_SCALE_IPAD : CARD_ZOOM_SCALE_IPHONE;

		// Steps: 0.5 s delay; 0.35 s zoom and move, with voice and sound at its start; 0.8 s
		// elastic 180° turn on y; then a 0.01 s return to the original scale and unflipPosition.
		// That totals about 1.66 s before OnFlipComplete.
		m_CardFlipSequence = DOTween.Sequence()
			.PrependInterval(CARD_FLIP_DELAY)
			.Append(
				base.transform.DOScale(new UnityEngine.Vector3(localScale.x * cameraZoomAmount, localScale.y * cameraZoomAmount, localScale.z), CARD_ZOOM_DURATION)
					.OnStart(CardFlipVOAndSFX)
			)
			.Join(base.transform.DOLocalMove(base.transform.localPosition + new UnityEngine.Vector3(flipPosition.x, flipPosition.y, 0), CARD_ZOOM_DURATION))
			.Append(base.transform.DOLocalRotate(base.transform.rotation.eulerAngles + new UnityEngine.Vector3(0, 180.0f, 0), CARD_FLIP_SPEED, RotateMode.Fast).SetEase(Ease.InOutElastic))
			.Append(base.transform.DOScale(new UnityEngine.Vector3(localScale.x, localScale.y, localScale.z), CARD_STAMP_DOWN_DURATION).SetEase(Ease.OutQuad))
			.Join(base.transform.DOLocalMove(unflipPosition, CARD_STAMP_DOWN_DURATION).SetEase(Ease.OutQuad))
			.OnComplete(
				()=>
				{
					OnFlipComplete(cardCollectionView);
				}
			);
	}

	/// <summary>
	/// Hides both the filled and the empty cog of every slot in all three stats, plus the three
	/// stat icon groups.
	/// </summary>
	public void HideStats()
	{
		for(int i = 0; i < m_StartingSpeedCogStats.Count; i++)
		{
			m_StartingSpeedCogStats[i].HideStat();
		}
		
		for(int i = 0; i < m_BoostCogStats.Count; i++)
		{
			m_BoostCogStats[i].HideStat();
		}
		
		for(int i = 0; i < m_AccelerationCogStats.Count; i++)
		{
			m_AccelerationCogStats[i].HideStat();
		}

		m_StartingSpeedIconRendererParent.gameObject.SetActive(false);
		m_AccelerationIconRendererParent.gameObject.SetActive(false);
		m_BoostIconRendererParent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Prepares a stat-less card for the mission map, showing the current or next tier with a new
	/// tier material on the stat background, and the animated face for SILVER and above.
	/// </summary>
	public void SetupMissionMapCardVisuals(bool showNextEvolution)
	{
		HideStats();

		int evolutionModification = showNextEvolution ? 1 : 0;
		// Example: a SILVER card with showNextEvolution true becomes GOLD. A FOIL card with it
		// true gives 4, which EvolveTo leaves alone and the default case hides, as it does a
		// COPPER card.
		CharacterCard.eCharacterEvolution newEvolution = (CharacterCard.eCharacterEvolution)m_CurrentEvolution + evolutionModification;
		
		Texture picture = null;
		Material m = null;

		// The picture texture is read before any material swap, so the new tier material below can
		// carry the same picture.
		if (m_CardStatBackgroundRenderer.sharedMaterial.HasProperty(CHARACTER_PICTURE_TEXTURE_PROPERTY))
        {
            picture = m_CardStatBackgroundRenderer.sharedMaterial.GetTexture(CHARACTER_PICTURE_TEXTURE_PROPERTY);
        }


        EvolveTo(newEvolution);
		switch (newEvolution)
		{
			case CharacterCard.eCharacterEvolution.SILVER:
				m = new Material(m_SilverGrayScaleMaterial);
				m_CardStatBackgroundRenderer.sharedMaterial = m;
				m_CachedEvolutionMaterials.Add(m);
				m_CardStatBackgroundRenderer.sharedMaterial.SetTexture(CHARACTER_PICTURE_TEXTURE_PROPERTY, picture);
				m_CardStatBackgroundRenderer.sharedMaterial.SetFloat("_HighlightTextureScale", MISSION_MAP_CARD_HIGHLIGHT_TEXTURE_SCALE);
				ReplaceWithAnimatedCard(true);
				break;
			case CharacterCard.eCharacterEvolution.GOLD:
				m = new Material(m_GoldGrayScaleMaterial);
				m_CardStatBackgroundRenderer.sharedMaterial = m;
				m_CachedEvolutionMaterials.Add(m);
				m_CardStatBackgroundRenderer.sharedMaterial.SetTexture(CHARACTER_PICTURE_TEXTURE_PROPERTY, picture);
				m_CardStatBackgroundRenderer.sharedMaterial.SetFloat("_HighlightTextureScale", MISSION_MAP_CARD_HIGHLIGHT_TEXTURE_SCALE);
				ReplaceWithAnimatedCard(true);
				break;
			case CharacterCard.eCharacterEvolution.FOIL:
				m = new Material(m_RainbowBorderMaterialCopy);
				m_CachedEvolutionMaterials.Add(m);
				m_CardStatBackgroundRenderer.sharedMaterial.SetTexture(CHARACTER_PICTURE_TEXTURE_PROPERTY, picture);
				ReplaceWithAnimatedCard(true);
				break;
			// COPPER and any value past FOIL deactivate the whole card GameObject.
			default:
				gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Places the cogs for all three stats in rows, shows filled and empty cogs by the stored
	/// counts and maximums, and gives the cogs and stat icons shared or per-card material copies.
	/// It needs both spacing anchors and at least one acceleration slot.
	/// </summary>
	protected virtual void SetupStatVisuals()
	{
		//Calculate cog position spacing
		float cogSpacing = Vector3.Distance(m_CogSpacingLeftAnchor.position, m_CogSpacingRightAnchor.position);
		// One empty-cog material (fading with the white flash) and one filled-cog material (taking
		// the override) are shared by every slot of every stat, both copied from the first
		// acceleration slot.
		m_EmptyStatCogMaterial = new Material(m_AccelerationCogStats[0].EmptyCog.sharedMaterial);
		m_CachedTransparentMaterials.Add(m_EmptyStatCogMaterial);
		Material cogStatMat = new Material(m_AccelerationCogStats[0].StatCog.sharedMaterial); //All accel cogs are copies of the same material
		m_CachedMaterials.Add(cogStatMat);
		// Example: with a spacing of 10 world units, current 2 and max 4, slots 0–3 sit at anchor
		// x, +10, +20 and +30. Filled cogs show in slots 0–1, empty cogs in slots 0–3, and any
		// further slots stay hidden.
		Action<List<CharacterCard.CogStat>, Transform, int, int> spaceCogs = (statList, anchor, currentCog, maxCog)=>
		{
			for(int i = 0; i < statList.Count; i++)
			{
				CogStat stat = statList[i];
				
				//Position cogs
				stat.StatCog.transform.position = anchor.transform.position + new Vector3(i * cogSpacing, 0, 0);
				stat.StatCog.gameObject.SetActive(i < currentCog);
				stat.StatCog.sharedMaterial = cogStatMat;

				stat.EmptyCog.transform.position = anchor.transform.position + new Vector3(i * cogSpacing, 0, 0);
				stat.EmptyCog.gameObject.SetActive(i < maxCog);
				
				Vector3 emptyCogScale = stat.EmptyCog.transform.localScale;
				stat.EmptyCog.transform.SetParent(anchor); //only parenting the empty cog due to some transformation wackiness
				stat.EmptyCog.transform.localScale = emptyCogScale;
				stat.EmptyCog.sharedMaterial = m_EmptyStatCogMaterial;
			}
		};
		
		spaceCogs(m_StartingSpeedCogStats,
		          m_StartingSpeedStatAnchor, 
		          m_CharacterData.CurrentStartingSpeedStat, 
		          m_CharacterScriptableObjectData.MaximumStartingSpeedStat);
		spaceCogs(m_AccelerationCogStats,
		          m_AccelerationStatAnchor, 
		          m_CharacterData.CurrentAccelerationStat, 
		          m_CharacterScriptableObjectData.MaximumAccelerationStat);
		spaceCogs(m_BoostCogStats,
		          m_BoostStatAnchor, 
		          m_CharacterData.CurrentBoostStat, 
		          m_CharacterScriptableObjectData.MaximumBoostStat);

		// Each arrow shows only while its stat is below its maximum, and only when all three
		// arrows are assigned.
		if(m_InitialBoostArrow != null && m_AccelerationArrow != null && m_BoostArrow != null)
		{
			m_InitialBoostArrow.SetActive(m_CharacterData.CurrentStartingSpeedStat < m_CharacterScriptableObjectData.MaximumStartingSpeedStat);
			m_AccelerationArrow.SetActive(m_CharacterData.CurrentAccelerationStat < m_CharacterScriptableObjectData.MaximumAccelerationStat);
			m_BoostArrow.SetActive(m_CharacterData.CurrentBoostStat < m_CharacterScriptableObjectData.MaximumBoostStat);
		}

		// Each stat icon gets its own copy in the transparent list, so the white flash fades it
		// through _Alpha.
		if(m_StartingSpeedIconRenderer != null)
		{
			Material copiedMat = new Material(m_StartingSpeedIconRenderer.sharedMaterial);
			m_StartingSpeedIconRenderer.sharedMaterial = copiedMat;
			m_CachedTransparentMaterials.Add(copiedMat);
		}

		if(m_AccelerationIconRenderer != null)
		{
			Material copiedMat = new Material(m_AccelerationIconRenderer.sharedMaterial);
			m_AccelerationIconRenderer.sharedMaterial = copiedMat;
			m_CachedTransparentMaterials.Add(copiedMat);
		}

		if(m_BoostIconRenderer != null)
		{
			Material copiedMat = new Material(m_BoostIconRenderer.sharedMaterial);
			m_BoostIconRenderer.sharedMaterial = copiedMat;
			m_CachedTransparentMaterials.Add(copiedMat);
		}
	}

	/// <summary>
	/// Loads and parents the animated face and background prefabs when they are missing, then shows
	/// them in place of the static picture.
	/// </summary>
	protected void InstantiateAnimatedFace()
	{
		//Animated Face
		if(m_AnimatedFaceIcon == null)
		{
			string characterName = m_CharacterScriptableObjectData.CharacterName.Replace(" ", string.Empty); //Get rid of space in character named
			//Handle the name collision in streamlined lorvolia
			if(characterName == STRING_STHOMAS)
			{
				characterName = STRING_STREAMLINE_LORVOLIA;
			}
			// Example: a name "Red Train" becomes "RedTrain", giving the path
			// SpriteAtlases/Animated/Cards/Card_RedTrain@1x/Prefab/Card_RedTrain@1x.
			Animation prefab = Resources.Load<Animation>(string.Format(CHARACTER_ANIMATED_FACE_PREFAB_PATH, characterName));
			if(prefab != null)
			{
				// The instance is reset to the anchor's origin with unit scale, then moved to the
				// anchor's layer, including its children, when the layers differ.
				m_AnimatedFaceIcon = Instantiate(prefab, m_AnimatedTrainSpawnAnchor);
				m_AnimatedFaceIcon.transform.localScale = Vector3.one;
				m_AnimatedFaceIcon.transform.localPosition = Vector3.zero;
				m_AnimatedFaceIcon.transform.localEulerAngles = Vector3.zero;
				if(m_AnimatedFaceIcon.gameObject.layer != m_AnimatedTrainSpawnAnchor.gameObject.layer)
				{
					GenericFunctions.SetLayerRecursively(m_AnimatedFaceIcon.gameObject, m_AnimatedTrainSpawnAnchor.gameObject.layer);
				}
				// Every sprite gets the same copy of the first sprite's material, so one change to
				// m_AnimatedCharacterMaterial reaches all of them.
				m_AnimatedSprites.AddRange(m_AnimatedFaceIcon.GetComponentsInChildren<AlriLix>());
				for(int i = 0; i < m_AnimatedSprites.Count; i++) //Replace the mat for all sprites
				{
					if(i == 0)//Only need to instantiate one material that will be cycled across all sprite
					{
						m_AnimatedCharacterMaterial = new Material(m_AnimatedSprites[i].MeshRenderer.material);
						m_AnimatedCharacterMaterial.name += "_Clone";
					}
					m_AnimatedSprites[i].MeshRenderer.sharedMaterial = m_AnimatedCharacterMaterial;
				}
			}
			else
			{
				Debudge.LogError("Null resource name for: " + characterName);
			}

			// The background is created only inside this branch, that is, only when the face was
			// missing on entry.
			if(m_AnimatedBackground == null)
			{
				m_AnimatedBackground = Instantiate(Resources.Load<Animation>(CHARACTER_ANIMATED_BACKGROUND_PATH), m_AnimatedBackgroundSpawnAnchor);
				m_AnimatedBackground.transform.localScale = Vector3.one;
				m_AnimatedBackground.transform.localPosition = Vector3.zero;
				m_AnimatedBackground.transform.localEulerAngles = Vector3.zero;
				if(m_AnimatedBackground.gameObject.layer != m_AnimatedBackgroundSpawnAnchor.gameObject.layer)
				{
					GenericFunctions.SetLayerRecursively(m_AnimatedBackground.gameObject, m_AnimatedBackgroundSpawnAnchor.gameObject.layer);
				}
				m_BackgroundAnimatedSprites.AddRange(m_AnimatedBackground.GetComponentsInChildren<AlriLix>());
				for(int i = 0; i < m_BackgroundAnimatedSprites.Count; i++) //Replace the mat for all sprites
				{
					if(i == 0)//Only need to instantiate one material that will be cycled across all sprite
					{
						m_BackgroundAnimatedSpritesMaterial = new Material(m_BackgroundAnimatedSprites[i].MeshRenderer.material);
						m_BackgroundAnimatedSpritesMaterial.name += "_Clone";
					}
					m_BackgroundAnimatedSprites[i].MeshRenderer.sharedMaterial = m_BackgroundAnimatedSpritesMaterial;
				}
			}
		}

		// Has an effect only when both the face and the background exist; otherwise the static
		// picture stays as it is.
		TryToggleAnimatedCard(true);
	}

	/// <summary>
	/// Sets the card's pictures and gives renderers per-card material copies with the character's
	/// ramps, choosing between the animated face and the static picture.
	/// </summary>
	protected virtual void SetupTextureVisuals()
	{
		//Character Image
		bool animatedFaceInstanted = false;
		// The animated face is tried only when the saved cog pieces give a tier above COPPER, the
		// device tier is MID or HIGH, and the game is not in card collection mode.
		// ReplaceWithAnimatedCard may still decline, and then the static picture below is used.
		if(CharactersService.GetCharacterEvolution(m_CharacterData.CogPiecesCollected) != CharacterCard.eCharacterEvolution.COPPER)
		{
			if(ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.MID || ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.HIGH)
			{
				if( ApplicationServices.Instance.GameStatusService.GameMode != GameEnums.eGameModes.CARD_COLLECTION)
				{
					animatedFaceInstanted = ReplaceWithAnimatedCard();
				}
			}
		}
		
		// The static picture gets its own copy showing the character image only when no animated
		// face was made here.
		if(m_CharacterPictureRenderer != null && !animatedFaceInstanted)
		{
			Material copiedMat = new Material(m_CharacterPictureRenderer.sharedMaterial);
			m_CachedMaterials.Add(copiedMat);
			m_CharacterPictureRenderer.sharedMaterial = copiedMat;
			m_CharacterPictureRenderer.sharedMaterial.SetTexture(MAIN_TEX_TEXTURE_PROPERTY, m_CharacterScriptableObjectData.CharacterImageTexture);
		}

		// The back portrait copy is kept in m_FullFaceMaterialCopy so SetupCardLocked can grey it
		// and tween it back to colour.
		if(m_CardBackCharacterPortrait != null)
		{
			m_FullFaceMaterialCopy = new Material(m_CardBackCharacterPortrait.sharedMaterial);
			m_CachedMaterials.Add(m_FullFaceMaterialCopy);
			m_CardBackCharacterPortrait.sharedMaterial = m_FullFaceMaterialCopy;
			m_CardBackCharacterPortrait.sharedMaterial.SetTexture(MAIN_TEX_TEXTURE_PROPERTY, m_CharacterScriptableObjectData.CharacterFullFaceImageTexture);
		}
        if (m_TrialTag != null && m_TrialTag.TrialTextRenderer != null)
        {
            Material copiedMat = new Material(m_TrialTag.TrialTextRenderer.sharedMaterial);
            m_CachedMaterials.Add(copiedMat);
            m_TrialTag.TrialTextRenderer.sharedMaterial = copiedMat;
        }
        
        if (m_TrialTag != null && m_TrialTag.TrialTextRenderer != null)
        {
            Material copiedMat = new Material(m_TrialTag.TrialSprite.MeshRenderer.sharedMaterial);
            m_CachedMaterials.Add(copiedMat);
            m_TrialTag.TrialSprite.MeshRenderer.sharedMaterial = copiedMat;
        }

        // The trophy gets its own copy, so it takes the colour override and the white flash with
        // the rest of the card.
        if (m_TrophyRenderer != null)
        {
            Material copiedMat = new Material(m_TrophyRenderer.sharedMaterial);
            m_CachedMaterials.Add(copiedMat);
            m_TrophyRenderer.sharedMaterial = copiedMat;
        }

		//Ramp Textures
		Action<List<Renderer>, Texture, Material, List<Material>> applyRampTexture = (renderers, texture, mat, cachedList)=>
		{
			// Gives each renderer its own copy of its current material with the ramp set, and
			// records the copy in the chosen list. That list decides what happens to the copy
			// later: white flash and override, ramp refresh, or alpha fade.
			for(int i = 0; i < renderers.Count; i++)
			{
				Renderer renderer = renderers[i];
				Material mtl = new Material(renderer.sharedMaterial);
				mtl.SetTexture(RAMP_TEXTURE_PROPERTY, texture);
				cachedList.Add(mtl);
				if(renderer != null)
				{
					renderer.sharedMaterial = mtl;
				}
			}
		};
		//Ramp Textures
		applyRampTexture(m_CardMainColorRenderers, m_CharacterScriptableObjectData.MainColorRampTexture, m_GrayscaleMaterial, m_CachedMaterials);
		applyRampTexture(m_CardOffColorRenderers, m_CharacterScriptableObjectData.OffColoRampTexture, m_GrayscaleMaterial, m_CachedMaterials);
		// Evolution-list renderers get m_EvolutionRampTexture, which RefreshEvolutionRampTextures
		// can replace later for a new tier.
		applyRampTexture(m_CardEvolutionColorRenderers, m_EvolutionRampTexture, m_GrayscaleMaterial, m_CachedEvolutionMaterials);
		// Empty cogs and icons go into the transparent list, so the white flash fades them instead
		// of whitening them.
		applyRampTexture(m_EmptyCogRenderers, m_CharacterScriptableObjectData.MainColorRampTexture, m_GrayscaleMaterial, m_CachedTransparentMaterials);
		applyRampTexture(m_IconsRenderers, m_CharacterScriptableObjectData.MainColorRampTexture, m_GrayscaleMaterial, m_CachedTransparentMaterials);
		applyRampTexture(m_LockedKeyColorRenderers, m_LockKeyTexture, m_LockKeyMaterial, m_CachedMaterials);
		applyRampTexture(m_MetalMainColorRenderers, m_CharacterScriptableObjectData.MainColorRampTexture, m_MetalGrayscaleMaterial, m_CachedMaterials);
		applyRampTexture(m_MetalOffColorRenderers, m_CharacterScriptableObjectData.OffColoRampTexture, m_MetalGrayscaleMaterial, m_CachedMaterials);
		applyRampTexture(m_MetalEvolutionColorRenderers, m_EvolutionRampTexture, m_MetalGrayscaleMaterial, m_CachedEvolutionMaterials);
		applyRampTexture(m_MetalOffColorToEvolutionRenderers, m_CharacterScriptableObjectData.OffColoRampTexture, m_MetalGrayscaleMaterial, m_CachedEvolutionMaterials);
		
		// Name renderers get the character's name ramp and are tracked in the opaque list.
		foreach(Renderer renderer in m_CardNameRenderers)
		{
			Material mtl = new Material(renderer.sharedMaterial);
			mtl.SetTexture(RAMP_TEXTURE_PROPERTY, m_CharacterScriptableObjectData.NameColorRampTexture);
			m_CachedMaterials.Add(mtl);
			renderer.sharedMaterial = mtl;
		}
	}

	/// <summary>
	/// Copies the front name and shadow materials and fills the four name meshes.
	/// </summary>
	protected void SetupTextMeshes()
	{
		string characterName = LocalizationManager.Instance.GetLocalizedString(GameConstants.TRAIN_IDS_TO_LOCALIZED_ABBEVIATED_NAME_KEY[m_CharacterScriptableObjectData.CharacterID]);
		//Adding a copy of the material with shadow rendering on it
		Material copiedMat = new Material(m_CharacterNameTextMeshRenderer.sharedMaterial);
		m_CharacterNameTextMeshRenderer.sharedMaterial = copiedMat;
		m_CharacterNameTextMeshRenderer.sharedMaterial.SetColor("_Color", m_CharacterNameTextMesh.color);
		m_CachedMaterials.Add(copiedMat);

		// The back name renderer shares the front's copied material, so the material ends with the
		// back text mesh's colour set on the next line. The same holds for the shadow pair below.
		m_CharacterNameTextMeshRenderer_Back.sharedMaterial = copiedMat;
		m_CharacterNameTextMeshRenderer_Back.sharedMaterial.SetColor("_Color", m_CharacterNameTextMesh_Back.color);

		Material copiedShadowMat = new Material(m_CharacterNameTextMeshShadowRenderer.sharedMaterial);
		m_CharacterNameTextMeshShadowRenderer.sharedMaterial = copiedShadowMat;
		m_CharacterNameTextMeshShadowRenderer.sharedMaterial.SetColor("_Color", m_CharacterNameTextMeshShadow.color);
		m_CachedMaterials.Add(copiedShadowMat);

		m_CharacterNameTextMeshShadowRenderer_Back.sharedMaterial = copiedShadowMat;
		m_CharacterNameTextMeshShadowRenderer_Back.sharedMaterial.SetColor("_Color", m_CharacterNameTextMeshShadow_Back.color);

		// Only the two streamlined IDs show the localised abbreviated name; every other character
		// shows CharacterName from the scriptable data.
		if(m_CharacterScriptableObjectData.CharacterID == GameEnums.eTrainIDs.STREAMLINED_LORVOLIA || m_CharacterScriptableObjectData.CharacterID == GameEnums.eTrainIDs.STREAMLINED_GORDON)
		{
			m_CharacterNameTextMesh.text = characterName;
			m_CharacterNameTextMesh_Back.text = characterName;
			m_CharacterNameTextMeshShadow.text = characterName;
			m_CharacterNameTextMeshShadow_Back.text = characterName;
		}
		else
		{
			m_CharacterNameTextMesh.text = m_CharacterScriptableObjectData.CharacterName;
			m_CharacterNameTextMesh_Back.text = m_CharacterScriptableObjectData.CharacterName;
			m_CharacterNameTextMeshShadow.text = m_CharacterScriptableObjectData.CharacterName;
			m_CharacterNameTextMeshShadow_Back.text = m_CharacterScriptableObjectData.CharacterName;
		}
	}

	protected void SetupCardLocked(bool showTrial)
	{
        //Locked Graphics
        if(!CharactersService.IsCharacterUnlocked(m_ID) && !showTrial)
		{
			// For a locked card that is not a trial, the card shows its back with a fully grey
			// portrait and the key visuals. m_IsUnlocked stays false, which moves the highlight
			// further back in OnCardHighlightChanged.
			m_IsUnlocked = false;
			ShowCardBack();
			if(m_FullFaceMaterialCopy != null)
			{
				m_FullFaceMaterialCopy.SetFloat("_GrayScaleRatio", 1);
			}
			m_GearOnFlipCard.SetActive(false);
			m_KeyOnLockedCard.SetActive(true);
			m_KeyOnLockedCardBG.SetActive(true);
		}
		else
		{
			// Unlocked cards in card collection mode that CharactersService reports as flippable
			// start back-up, ready for FlipStart, with the gear shown. Other unlocked cards keep
			// their current facing.
			if(ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.CARD_COLLECTION
				&& CharactersService.IsCharacterFlippable(m_ID))
			{
				ShowCardBack();
				if(m_FullFaceMaterialCopy != null)
				{
					m_FullFaceMaterialCopy.SetFloat("_GrayScaleRatio", 1);
					// The portrait fades from fully grey to full colour over 5 s; OnDestroy kills
					// this tween if it is still running.
					m_CardColorizeTween = DOTween.To(()=>m_FullFaceMaterialCopy.GetFloat("_GrayScaleRatio"), x => m_FullFaceMaterialCopy.SetFloat("_GrayScaleRatio", x), 0, CARD_COLORIZE_SPEED);
				}
				m_GearOnFlipCard.SetActive(true);
				m_KeyOnLockedCard.SetActive(false);
				m_KeyOnLockedCardBG.SetActive(false);
			}
			m_IsUnlocked = true;
		}
	}

	/// <summary>
	/// Applies the tier visuals. COPPER shows no corners, decorations or rotating gear; SILVER adds
	/// the corners; GOLD adds the rotating gear; FOIL adds decorations, rainbow materials and the
	/// trophy. m_CurrentEvolution is set after the shader change, and values outside the four tiers
	/// change nothing.
	/// </summary>
	public virtual void EvolveTo(CharacterCard.eCharacterEvolution evolution)
	{
		//Card Corner Graphics
		switch(evolution)
		{
			case CharacterCard.eCharacterEvolution.COPPER:
				ShowCardCorners(false);
				ShowCardDecorations(false);
				ShowCogProgressionRotatingGear(false);
				ChangeToMetalShader(m_CopperMaterialCopy);
				m_CurrentEvolution = CharacterCard.eCharacterEvolution.COPPER;
			break;
			case CharacterCard.eCharacterEvolution.SILVER:
				ShowCardCorners(true);
				ShowCardDecorations(false);
				ShowCogProgressionRotatingGear(false);
				ChangeToMetalShader(m_SilverMaterialCopy);
				m_CurrentEvolution = CharacterCard.eCharacterEvolution.SILVER;
				ReplaceWithAnimatedCard(false);
			break;
			case CharacterCard.eCharacterEvolution.GOLD:
				ShowCardCorners(true);
				ShowCardDecorations(false);
				ShowCogProgressionRotatingGear(true);
				ChangeToMetalShader(m_GoldMaterialCopy);
				m_CurrentEvolution = CharacterCard.eCharacterEvolution.GOLD;
				ReplaceWithAnimatedCard(false);
			break;
			case CharacterCard.eCharacterEvolution.FOIL:
				ShowCardCorners(true);
				ShowCardDecorations(true);
				ShowCogProgressionRotatingGear(true);
				ChangeToFoilShader();
				ReplaceCogsWithCup();
				m_CurrentEvolution = CharacterCard.eCharacterEvolution.FOIL;
				ReplaceWithAnimatedCard(false);
			break;
		}
	}

	/// <summary>
	/// Shows the trophy and hides every object listed in m_ToHideForTrophy.
	/// </summary>
	protected void ReplaceCogsWithCup()
	{
		m_TrophyVisual.SetActive(true);
		for(int i = 0; i < m_ToHideForTrophy.Count; i++)
		{
			m_ToHideForTrophy[i].SetActive(false);
		}
	}

	/// <summary>
	/// True in card collection mode, or when the flow manager exists and its current view key is
	/// PLAYER_SELECTION or TWO_PLAYER_SELECTION.
	/// </summary>
	protected bool InNonEvolveView()
	{
		bool res = ApplicationServices.Instance.GameStatusService.GameMode == GameEnums.eGameModes.CARD_COLLECTION;
		if(FlowManager.IsInstanceNull == false && FlowManager.Instance.CurrentView != null)
		{
			res |= FlowManager.Instance.CurrentView.Key == "PLAYER_SELECTION";
			res |= FlowManager.Instance.CurrentView.Key == "TWO_PLAYER_SELECTION";
		}
		return res;
	}
	
	/// <summary>
	/// Instantiates the animated face only on MID and HIGH device tiers, and returns whether it
	/// did.
	/// </summary>
	protected bool ReplaceWithAnimatedCard(bool forced = false)
	{
		if(ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.MID || 
			ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.HIGH)
		{
			// forced skips every check after the device tier. Otherwise, since && binds tighter
			// than ||, the first part passes once initialisation is over, or during it when
			// InNonEvolveView is true and the back isn't shown. The picture renderer must also
			// exist, and the view must be neither CARD_EVOLUTION nor MISSION_SELECTION.
			if(forced ||
				((!m_IsInitializing || InNonEvolveView() && !m_BackShown) //We're gonna skip this replacement on initalization
					&& m_CharacterPictureRenderer != null && FlowManager.Instance.CurrentView.Key != "CARD_EVOLUTION" && FlowManager.Instance.CurrentView.Key != "MISSION_SELECTION"))
			{
				InstantiateAnimatedFace();
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Acts only when both animated objects exist, and then shows the static picture exactly when
	/// they are hidden; that needs m_CharacterPictureRenderer assigned.
	/// </summary>
	protected void TryToggleAnimatedCard(bool activated)
	{
		if(m_AnimatedFaceIcon != null && m_AnimatedBackground != null)
		{
			m_AnimatedFaceIcon.gameObject.SetActive(activated);
			m_AnimatedBackground.gameObject.SetActive(activated);
			m_CharacterPictureRenderer.gameObject.SetActive(!activated);
		}
	}

	/// <summary>
	/// Runs when either the saved tier or the shown tier is above COPPER, and creates the animated
	/// face if it is missing.
	/// </summary>
	protected void FadeToAnimatedCard()
	{
		if(CharactersService.GetCharacterEvolution(m_CharacterData.CogPiecesCollected) != CharacterCard.eCharacterEvolution.COPPER
			|| m_CurrentEvolution != CharacterCard.eCharacterEvolution.COPPER)
		{
			InstantiateAnimatedFace();
			if(m_CharacterPictureRenderer != null)
			{
				if(m_IconFadeTween != null)
				{
					m_IconFadeTween.Kill();
				}
				// Fades the static picture's material alpha to 0 over 0.5 s and then switches to
				// the animated objects. A new call kills a running fade.
				m_IconFadeTween = m_CharacterPictureRenderer.sharedMaterial.DOFade(0.0f, CARD_FACE_FADE_TIME)
					.OnComplete(()=>
					{
						TryToggleAnimatedCard(true);
					});
			}
		}
	}

	/// <summary>
	/// Passes the saved cog-wheel progression and the evolution ramp to the gear, so the ramp must
	/// be loaded first.
	/// </summary>
	protected void SetupGearProgressionCog()
	{
		if(m_GearProgression != null)
		{
			m_GearProgression.Initialize(m_CharacterData.CogWheelProgression, m_EvolutionRampTexture);
		}
	}
	
	/// <summary>
	/// At ratio r, opaque and evolution copies get override alpha r, transparent copies get _Alpha
	/// 1−r, and both name shadows get alpha 1−r. Example: r = 0.25 gives 0.25 and 0.75.
	/// </summary>
	protected void UpdateWhiteFlash()
	{
		for(int i = 0; i < m_CachedMaterials.Count; i++)
		{
			m_CachedMaterials[i].SetFloat("_ColorOverrideAlpha", m_WhiteFlashRatio);
		}
		for(int i = 0; i < m_CachedEvolutionMaterials.Count; i++)
		{
			m_CachedEvolutionMaterials[i].SetFloat("_ColorOverrideAlpha", m_WhiteFlashRatio);
		}
		
		for(int i = 0; i < m_CachedTransparentMaterials.Count; i++)
		{
			m_CachedTransparentMaterials[i].SetFloat("_Alpha", 1.0f - m_WhiteFlashRatio);
		}
		
		// The shadow fade keeps the shadow's own colour and changes only its alpha.
		Color shadowColor = m_CharacterNameTextMeshShadow.color;
		shadowColor.a = 1.0f - m_WhiteFlashRatio;
		m_CharacterNameTextMeshShadowRenderer.sharedMaterial.SetColor("_Color", shadowColor);
		m_CharacterNameTextMeshShadowRenderer_Back.sharedMaterial.SetColor("_Color", shadowColor);
	}

	/// <summary>
	/// Puts the given tier material on the metal evolution renderers.
	/// </summary>
	protected virtual void ChangeToMetalShader(Material metalShader)
	{
		//Card Banner Graphics
		for (int i = 0; i < m_MetalEvolutionColorRenderers.Count; i++)
		{
			m_MetalEvolutionColorRenderers[i].material = metalShader;
		}

		//Card Color Graphics (only prefared if we're going foil)
		if(m_CurrentEvolution == CharacterCard.eCharacterEvolution.FOIL)
		{
			// EvolveTo updates m_CurrentEvolution only after this call, so this test sees the old
			// tier and passes only when a card leaves FOIL. The new material is built from the
			// first main-colour renderer's material: it switches to the CharacterCard shader,
			// moves the main texture into _GrayscaleTexture, reapplies the main ramp, and is
			// shared across all main-colour renderers.
			Material copiedMat = new Material(m_CardMainColorRenderers[0].sharedMaterial);
			Texture characterImage = copiedMat.GetTexture(MAIN_TEX_TEXTURE_PROPERTY);
			copiedMat.shader = Shader.Find(CHARACTER_CARD_SHADER_PATH);
			copiedMat.SetTexture(CHARACTER_PICTURE_TEXTURE_PROPERTY, characterImage);
			copiedMat.SetTexture(RAMP_TEXTURE_PROPERTY, m_CharacterScriptableObjectData.MainColorRampTexture);
			m_CachedMaterials.Add(copiedMat);
			
			for (int i = 0; i < m_CardMainColorRenderers.Count; i++)
			{
				m_CardMainColorRenderers[i].sharedMaterial = copiedMat;
			}
		}
	}
	
	/// <summary>
	/// Gives the corner, border, stat and screw renderers the per-card rainbow copies, which
	/// CopyEvolutionMaterials must have created.
	/// </summary>
	protected virtual void ChangeToFoilShader()
	{
		for (int i = 0; i < m_RainbowCorners.Count; i++)
		{
			m_RainbowCorners[i].material = m_RainbowCornerMaterialCopy;
		}
		for (int i = 0; i < m_RainbowBorders.Count; i++)
		{
			m_RainbowBorders[i].material = m_RainbowBorderMaterialCopy;
		}
		for (int i = 0; i < m_RainbowStats.Count; i++)
		{
			m_RainbowStats[i].material = m_RainbowStatsMaterialCopy;
		}
		for (int i = 0; i < m_RainbowScrews.Count; i++)
		{
			m_RainbowScrews[i].material = m_RainbowScrewsMaterailCopy;
		}
	}

	/// <summary>
	/// Creates each tier and rainbow copy only if it is missing, so repeated Initalize calls reuse
	/// them. Each copy gets a _Copy name suffix and joins m_CachedMaterials, so it also takes the
	/// override and the white flash.
	/// </summary>
	protected void CopyEvolutionMaterials()
	{
		if(m_RainbowCornerMaterialCopy == null)
		{
			m_RainbowCornerMaterialCopy = new Material(m_RainbowCornerMaterial);
			m_RainbowCornerMaterialCopy.name += "_Copy";
			m_CachedMaterials.Add(m_RainbowCornerMaterialCopy);
		}
		if(m_RainbowCharacterMaterialCopy == null)
		{
			m_RainbowCharacterMaterialCopy = new Material(m_RainbowCharacterMaterial);
			m_RainbowCharacterMaterialCopy.name += "_Copy";
			m_CachedMaterials.Add(m_RainbowCharacterMaterialCopy);
		}
		if(m_RainbowStatsMaterialCopy == null)
		{
			m_RainbowStatsMaterialCopy = new Material(m_RainbowStatsMaterial);
			m_RainbowStatsMaterialCopy.name += "_Copy";
			m_CachedMaterials.Add(m_RainbowStatsMaterialCopy);
		}
		if(m_RainbowBorderMaterialCopy == null)
		{
			m_RainbowBorderMaterialCopy = new Material(m_RainbowBorderMaterial);
			m_RainbowBorderMaterialCopy.name += "_Copy";
			m_CachedMaterials.Add(m_RainbowBorderMaterialCopy);
		}
		if(m_RainbowScrewsMaterailCopy == null)
		{
			m_RainbowScrewsMaterailCopy = new Material(m_RainbowScrewsMaterial);
			m_RainbowScrewsMaterailCopy.name += "_Copy";
			m_CachedMaterials.Add(m_RainbowScrewsMaterailCopy);
		}
		if(m_CopperMaterialCopy == null)
		{
			m_CopperMaterialCopy = new Material(m_MetalGrayscaleMaterial);
			m_CopperMaterialCopy.name += "_Copy";
			m_CachedMaterials.Add(m_CopperMaterialCopy);
		}
		if(m_SilverMaterialCopy == null)
		{
			m_SilverMaterialCopy = new Material(m_SilverGrayScaleMaterial);
			m_SilverMaterialCopy.name += "_Copy";
			m_CachedMaterials.Add(m_SilverMaterialCopy);
		}
		if(m_GoldMaterialCopy == null)
		{
			m_GoldMaterialCopy = new Material(m_GoldGrayScaleMaterial);
			m_GoldMaterialCopy.name += "_Copy";
			m_CachedMaterials.Add(m_GoldMaterialCopy);
		}
	}

	/// <summary>
	/// Destroys the five rainbow copies; the copper, silver and gold copies are destroyed through
	/// m_CachedMaterials in OnDestroy.
	/// </summary>
	protected void DestroyRainbowMaterials()
	{
		if(m_RainbowCornerMaterialCopy != null)
		{
			Destroy(m_RainbowCornerMaterialCopy);
		}
		if(m_RainbowCharacterMaterialCopy != null)
		{
			Destroy(m_RainbowCharacterMaterialCopy);
		}
		if(m_RainbowStatsMaterialCopy != null)
		{
			Destroy(m_RainbowStatsMaterialCopy);
		}
		if(m_RainbowBorderMaterialCopy != null)
		{
			Destroy(m_RainbowBorderMaterialCopy);
		}
		if(m_RainbowScrewsMaterailCopy != null)
		{
			Destroy(m_RainbowScrewsMaterailCopy);
		}
	}

	/// <summary>
	/// Reloads the ramp for m_CurrentEvolution and writes it into every evolution-list copy, so
	/// m_CurrentEvolution must be set to the new tier first.
	/// </summary>
	protected virtual void RefreshEvolutionRampTextures()
	{
		LoadEvolutionRampTexture();
		for(int i = 0; i < m_CachedEvolutionMaterials.Count; i++)
		{
			m_CachedEvolutionMaterials[i].SetTexture(RAMP_TEXTURE_PROPERTY, m_EvolutionRampTexture);
		}
	}

	/// <summary>
	/// Loads from Resources at the path CharactersService gives for m_CurrentEvolution;
	/// Resources.Load returns null when nothing exists at that path.
	/// </summary>
	protected virtual Texture LoadEvolutionRampTexture()
	{
		m_EvolutionRampTexture = Resources.Load<Texture>(ApplicationServices.Instance.CharactersService.GetEvolutionRampTexturePath(m_CurrentEvolution));
		return m_EvolutionRampTexture;
	}
	
	/// <summary>
	/// Writes the colour into _ColorOverride on the opaque and evolution copies, whose strength
	/// comes from _ColorOverrideAlpha. The animated sprite materials have their own override reset
	/// to white with alpha 0, and each sprite's color is tinted instead.
	/// </summary>
	protected void SetColorOverride(float r, float g, float b)
	{
		Color col = new Color(r, g, b);
		for (int i = 0; i < m_CachedMaterials.Count; i++)
		{
			m_CachedMaterials[i].SetColor("_ColorOverride", col);
		}
		for (int i = 0; i < m_CachedEvolutionMaterials.Count; i++)
		{
			m_CachedEvolutionMaterials[i].SetColor("_ColorOverride", col);
		}
		if(m_BackgroundAnimatedSpritesMaterial != null)
		{
			m_BackgroundAnimatedSpritesMaterial.SetColor("_ColorOverride", Color.white);
			m_BackgroundAnimatedSpritesMaterial.SetFloat("_ColorOverrideAlpha", 0);
		}
		for (int i = 0; i < m_BackgroundAnimatedSprites.Count; i++)
		{
			m_BackgroundAnimatedSprites[i].color = col;
		}
		if(m_AnimatedCharacterMaterial != null)
		{
			m_AnimatedCharacterMaterial.SetColor("_ColorOverride", Color.white);
			m_AnimatedCharacterMaterial.SetFloat("_ColorOverrideAlpha", 0);
		}
		for (int i = 0; i < m_AnimatedSprites.Count; i++)
		{
			m_AnimatedSprites[i].color = col;
		}
	}

	/// <summary>
	/// Moves the highlight behind the card by lock state when it turns on, and shows it only while
	/// the card is highlighted.
	/// </summary>
	protected override void OnCardHighlightChanged()
	{
		base.OnCardHighlightChanged();
		if(m_CardHighlight != null)
		{
			if(m_IsCardHighlighted == true)
			{
				// Locked cards put the highlight at local z −20 and unlocked cards at −5; x and y
				// are kept.
				float zOffset = m_IsUnlocked ? -5f : -20f;
				m_CardHighlight.transform.localPosition = new Vector3(m_CardHighlight.transform.localPosition.x, m_CardHighlight.transform.localPosition.y, zOffset);
			}
			m_CardHighlight.gameObject.SetActive(m_IsCardHighlighted);
		}
	}

	/// <summary>
	/// Maps m_ID to a boost type and then to an asset name. Example: asset name N gives the fill
	/// sprite CardN and the outline sprite CardN_OL.
	/// </summary>
	protected virtual void SwitchBoostTypeSprite()
	{
		m_BoostTypeSprite.SwitchSprite(BOOST_TYPE_NAME_PREFIX + GameConstants.BOOST_TYPE_ASSET_NAME[GameConstants.TRAIN_IDS_TO_BOOST_TYPE[m_ID]]);
		m_BoostTypeOLSprite.SwitchSprite(BOOST_TYPE_NAME_PREFIX + GameConstants.BOOST_TYPE_ASSET_NAME[GameConstants.TRAIN_IDS_TO_BOOST_TYPE[m_ID]] + BOOST_TYPE_NAME_SUFFIX);
	}

	/// <summary>
	/// Finishes the flip: it records it, restores depth, shakes the collection camera when a view
	/// was given, fades to the animated face on MID and HIGH tiers, then runs the stored callback.
	/// </summary>
	private void OnFlipComplete(CardCollectionView cardCollectionView)
	{
		// The save key is the character's name from GameConstants followed by _CARD_HAS_FLIPPED.
		SaveManager.Instance.Save(GameConstants.TRAIN_IDS_TO_CHARACTER_NAME[m_ID] + "_CARD_HAS_FLIPPED", true);
		
		// Undoes the 200-unit z pull made at the start of FlipStart.
		base.transform.localPosition = base.transform.localPosition + new Vector3(0, 0, CARD_FLIP_Z_ADJUST);
		if(cardCollectionView != null)
		{
			cardCollectionView.TriggerCameraShake();
		}

		if(ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.MID || ApplicationServices.Instance.TierService.CurrentTier == TierService.eDeviceTier.HIGH)
		{
		//Fade to animated card faceplate for mid and high tiers only
			FadeToAnimatedCard();
		}

		if(m_OnCardFlipEnded != null)
		{
			m_OnCardFlipEnded();
		}

		// Cleared last, so ReplaceWithAnimatedCard's initialisation rule treats the card as
		// face-up from now on.
		m_BackShown = false;
	}

	/// <summary>
	/// Runs when the zoom step of the flip starts: it stops every playing voice-over, queues this
	/// train's voice line and plays the flip sound.
	/// </summary>
	private void CardFlipVOAndSFX()
	{
		VOController.StopAllVoiceOvers();
		string trainVO = VOUtilities.TRAIN_IDS_TO_VO_NAME[m_ID];
		VOController.PlayVoiceOverQueuedOnce(trainVO, null, 0f);
		AudioManager.Instance.PlaySFX("GGT2_CC_CardFlip", false, 0f, 1f);
	}
}

/*
 * Drives one card on the track selection scroller, showing a track's still image, localized title,
 * colored border and preview video, plus an optional toggle to play the track reversed. Initialize
 * ties the card to a GGTTrackDataItem, makes per-card material copies tinted by a ramp texture
 * chosen from the border color, and registers every tintable material in the inherited override
 * list. SetOverrideColor tints those materials, raises or lowers their render queues, and plays or
 * stops the video. OnNotify reacts to the selection view's state changes by saving and flattening,
 * or restoring, render queues, and reacts to the toggle by updating the data item's reversed flag.
 * OnDestroy destroys the copies and unregisters from the observed subjects.
 */
using TelraTia.Videos.VideoResources;
using static GameEnums;
using System.Collections.Generic;
using UnityEngine;

public class TrackCard : GGTScrollerElement 
{
    private const string TRACK_BORDER_RAMP_PATH = "Textures/ColorRamps_Board/";

    private const string RED_RAMP = "Red_ColorRamp";
    private const string BLUE_RAMP = "Blue_ColorRamp";
    private const string ORANGE_RAMP = "Orange_ColorRamp";
    private const string GREEN_RAMP = "Green_ColorRamp";
    private const string YELLOW_RAMP = "Yellow_ColorRamp";

    /// <summary>
    /// Maps each of the five border colors to a ramp texture path under Resources; a color missing
    /// here leaves the card's borders untinted.
    /// </summary>
    private readonly Dictionary<GameEnums.eTrackPreviewBorderColors, string> COLOR_ID_TO_RAMP = new Dictionary<eTrackPreviewBorderColors, string>()
    {
        {GameEnums.eTrackPreviewBorderColors.GREEN, TRACK_BORDER_RAMP_PATH + GREEN_RAMP },
        {GameEnums.eTrackPreviewBorderColors.RED, TRACK_BORDER_RAMP_PATH + RED_RAMP },
        {GameEnums.eTrackPreviewBorderColors.ORANGE, TRACK_BORDER_RAMP_PATH + ORANGE_RAMP }, 
        {GameEnums.eTrackPreviewBorderColors.BLUE, TRACK_BORDER_RAMP_PATH + BLUE_RAMP },
        {GameEnums.eTrackPreviewBorderColors.YELLOW, TRACK_BORDER_RAMP_PATH + YELLOW_RAMP }
    };

    /// <summary>
    /// Added to each override material's queue while the card is tinted with a non-disabled color,
    /// so its materials render after those of cards that are not boosted.
    /// </summary>
    private const int RENDER_QUEUE_BOOST = 5;

    [HeaderAttribute("Renderers")]
    [SerializeField] protected TrackSelectionVideoController m_TrackSelectionVideoController;

    [SerializeField][HeaderAttribute("Renderers")] protected BoundedText m_BoundedText;
    [SerializeField] protected Renderer m_TitleRenderer;
    [SerializeField] protected Renderer m_TrackNameRenderer;
    [SerializeField] protected MeshRenderer m_TrackImage;

    [SerializeField] protected List<Renderer> m_BorderRenderers = new List<Renderer>();
    [SerializeField] protected List<Renderer> m_MetalPieces = new List<Renderer>();

    [SerializeField] protected UIToggleButton m_ReversedUIButton;
    [SerializeField] protected AlriLix m_ReversedIcon;

    [HeaderAttribute("Materials")]
    [SerializeField] protected Material m_BorderMaterial;
    [SerializeField] protected Material m_TitleMaterial;
    [SerializeField] protected Material m_MetalMaterial;

    /// <summary>
    /// Per-card copies made in InitBordersAndTitle and Initialize, so tinting one card leaves the
    /// serialized materials and other cards unchanged; OnDestroy destroys each of them.
    /// </summary>
    protected Material m_BorderMaterialCopy;
    protected Material m_TitleMaterialCopy;
    protected Material m_MetalMaterialCopy;
    protected Material m_TrackImageMaterialCopy;
    protected Material m_NameMaterialCopy;
    protected Material m_ReversedIconMaterialCopy;

    /// <summary>
    /// Records whether RENDER_QUEUE_BOOST is currently applied, so it is added or removed at most
    /// once.
    /// </summary>
    protected bool m_AreRenderQueuesBoosted = false;
    protected View m_TrackSelectionView = null;

    /// <summary>
    /// Holds each override material's render queue as saved when the view loses focus, so it can be
    /// restored when the view opens again.
    /// </summary>
    protected Dictionary<Material, int> m_PreFocusLostRenderQueues;

    protected GGTTrackDataItem m_GGTTrackDataItem;

    public TrackCard()
    {
        // Created here so that OnNotify and OnDestroy find a dictionary even if Initialize never
        // ran.
        m_PreFocusLostRenderQueues = new Dictionary<Material, int>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        CleanUp();
        // The track image's material is cleared before its copy is destroyed.
        m_TrackImage.material = null;
        DestroyMaterial(m_BorderMaterialCopy);
        DestroyMaterial(m_TitleMaterialCopy);
        DestroyMaterial(m_MetalMaterialCopy);
        DestroyMaterial(m_TrackImageMaterialCopy);
        DestroyMaterial(m_NameMaterialCopy);
        DestroyMaterial(m_ReversedIconMaterialCopy);

        if (m_PreFocusLostRenderQueues != null)
        {
            // Every material whose queue was saved is also destroyed here.
            foreach(KeyValuePair<Material, int> entry in m_PreFocusLostRenderQueues)
            {
                if(entry.Key != null)
                {
                    Destroy(entry.Key);
                }
            }
            m_PreFocusLostRenderQueues.Clear();
            m_PreFocusLostRenderQueues = null;
        }

        // Unregistering stops the view and the toggle button from notifying this card after it is
        // gone.
        if(m_TrackSelectionView != null)
        {
            m_TrackSelectionView.UnregisterObserver(this);
            m_TrackSelectionView = null;
        }
        m_GGTTrackDataItem = null;

        if(m_ReversedUIButton != null)
        {
            m_ReversedUIButton.UnregisterObserver(this);
        }
    }

    public void Initialize( GGTTrackDataItem data )
	{
        m_GGTTrackDataItem = data;
		// The still image must be loaded first, because InitBordersAndTitle copies
		// m_TrackImage.material to make the tintable track image.
		m_TrackImage.material = Resources.Load<Material>(GameConstants.TRACK_IDS_TO_STILL_IMAGE_RESOURCE_PATH[data.TrackTypeID]);

        InitBordersAndTitle(data);

        VideoResource vRes = Resources.Load<VideoResource>( GameConstants.TRACK_IDS_TO_TRACK_SELECTION_VIDEO_RESOURCE_PATH[data.TrackTypeID] );
        // The video resource path comes from a second per-track table; Resources.Load returns null
        // if nothing is found at that path.
        m_TrackSelectionVideoController.Init(vRes);

        if (m_ReversedUIButton != null && m_ReversedIcon != null)
        {
            // The toggle shows only for reversible tracks; for those, both the button and the data
            // item start as not reversed, so each Initialize clears any earlier choice.
            m_ReversedUIButton.gameObject.SetActive(data.IsReversable);
            if (data.IsReversable)
            {
                m_ReversedIconMaterialCopy = m_ReversedIcon.MeshRenderer.material;
                m_ReversedIcon.MeshRenderer.material = m_ReversedIconMaterialCopy;
                m_OverrideMaterials.Add(m_ReversedIconMaterialCopy);

                // The card observes the button, and OnNotify copies the button's state into the
                // data item.
                m_ReversedUIButton.RegisterObserver(this);
                m_ReversedUIButton.SetButtonOn(false);
                data.IsReversed = false;
            }
        }

        // The video renderer's material is tinted and queue-boosted along with the card's own
        // copies.
        m_OverrideMaterials.Add(m_TrackSelectionVideoController.VideoRenderer.material);

        // The card registers only when the track selection view is current at Initialize;
        // otherwise focus changes are not tracked, and queues are never flattened or restored.
        if (FlowManager.Instance.CurrentView.Key == "TRACK_SELECTION")
        {
            m_TrackSelectionView = FlowManager.Instance.CurrentView;
            m_TrackSelectionView.RegisterObserver(this);
        }
	}

    /// <summary>
    /// For example, a material at 3000 rises to 3005 on the first call with any color other than
    /// the disabled one, stays at 3005 on repeated calls, and returns to 3000 on the first disabled
    /// call; the video stops or plays to match.
    /// </summary>
    public override void SetOverrideColor(Color color, float overrideValue)
    {
        base.SetOverrideColor(color, overrideValue);

        // if/else statement needed to prevent bug that occurs when boosting the render queues twice.
        if (color == GameConstants.ColorRelated.SCROLLER_ITEM_DISABLED_COLOR)
        {
            if(m_AreRenderQueuesBoosted)
            {
                m_AreRenderQueuesBoosted = false;
                for (int i = 0; i < m_OverrideMaterials.Count; ++i)
                {
                    if (m_OverrideMaterials[i] != null)
                    {
                        m_OverrideMaterials[i].renderQueue -= RENDER_QUEUE_BOOST;
                    }
                }
            }
            if(m_TrackSelectionVideoController != null) { m_TrackSelectionVideoController.Stop(); }
            
        }
        else
        {
            if(!m_AreRenderQueuesBoosted)
            {
                m_AreRenderQueuesBoosted = true;
                for (int i = 0; i < m_OverrideMaterials.Count; ++i)
                {
                    if (m_OverrideMaterials[i] != null)
                    {
                        m_OverrideMaterials[i].renderQueue += RENDER_QUEUE_BOOST;
                    }
                }
            }
            if (m_TrackSelectionVideoController != null) { m_TrackSelectionVideoController.Play(); }
        }
    }

    protected void InitBordersAndTitle(GGTTrackDataItem data)
    {
        // Everything below is skipped when the color has no ramp or the texture fails to load,
        // which leaves the serialized materials and title text untouched and adds no copies to the
        // override list.
        if (COLOR_ID_TO_RAMP.ContainsKey(data.TrackPreviewBorderColor))
        {
            string rampPath = COLOR_ID_TO_RAMP[data.TrackPreviewBorderColor];
            Texture rampTex = Resources.Load<Texture>(rampPath);

            if (rampTex != null)
            {
                // Looks the shader up by name; the metal and track image copies are switched to
                // it.
                Shader spriteBlendColorShader = Shader.Find("GoGoLorvolia/SpriteBlendColor");

                m_BorderMaterialCopy = new Material(m_BorderMaterial);
                m_BorderMaterialCopy.SetTexture("_RampTex", rampTex);

                m_TitleMaterialCopy = new Material(m_TitleMaterial);
                m_TitleMaterialCopy.SetTexture("_RampTex", rampTex);

                m_MetalMaterialCopy = new Material(m_MetalMaterial);
                // Assigning a shader can reset a material's render queue, so the metal copy's
                // queue is saved first and written back afterwards.
                int previousRenderQueue = m_MetalMaterialCopy.renderQueue;
                m_MetalMaterialCopy.shader = spriteBlendColorShader;
                m_MetalMaterialCopy.renderQueue = previousRenderQueue;

                m_TrackImageMaterialCopy = new Material(m_TrackImage.material);
                m_TrackImageMaterialCopy.shader = spriteBlendColorShader;

                // Copies the name renderer's current material and assigns the copy back, so the
                // name's tint applies to this card only.
                m_NameMaterialCopy = new Material(m_TrackNameRenderer.material);
                m_TrackNameRenderer.material = m_NameMaterialCopy;

                for (int i = 0; i < m_BorderRenderers.Count; ++i)
                {
                    m_BorderRenderers[i].material = m_BorderMaterialCopy;
                }

                for (int i = 0; i < m_MetalPieces.Count; ++i)
                {
                    m_MetalPieces[i].material = m_MetalMaterialCopy;
                }
                m_TitleRenderer.material = m_TitleMaterialCopy;
                m_TrackImage.material = m_TrackImageMaterialCopy;

                // The title text comes from the localization key for the track type, not from the
                // data item's name.
                SetUpBoundedText(GameConstants.TRACK_IDS_TO_LOCALIZATION_KEY[data.TrackTypeID]);

                // These five, plus the reversed icon and video materials added in Initialize, make
                // up the set that SetOverrideColor tints.
                m_OverrideMaterials.Add(m_BorderMaterialCopy);
                m_OverrideMaterials.Add(m_TitleMaterialCopy);
                m_OverrideMaterials.Add(m_MetalMaterialCopy);
                m_OverrideMaterials.Add(m_TrackImageMaterialCopy);
                m_OverrideMaterials.Add(m_NameMaterialCopy);
            }
        }
    }

    protected void SetUpBoundedText(string dataName)
    {
        if (m_BoundedText != null)
        {
            m_BoundedText.UpdateText(LocalizationManager.Instance.GetLocalizedString(dataName));
        }
    }

    /// <summary>
    /// A null-checked wrapper around Unity's Destroy for the copied materials.
    /// </summary>
    protected void DestroyMaterial(Material mat)
    {
        if (mat != null)
        {
            Destroy(mat);
            mat = null;
        }
    }

    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        // Only notifications from the registered selection view take this branch; other views fall
        // through to the toggle check and are ignored.
        if(aSubject is View && m_TrackSelectionView != null && (aSubject as View) == m_TrackSelectionView)
        {
            // On opening, each material with a saved value gets that value back; for example, a
            // queue flattened from 3005 to 3000 returns to 3005.
            if (m_TrackSelectionView.State == View.eStateId.OPENING)
            {
                for (int i = 0; i < m_OverrideMaterials.Count; ++i)
                {
                    Material mat = m_OverrideMaterials[i];
                    if(mat != null && m_PreFocusLostRenderQueues.ContainsKey(mat))
                    {
                        mat.renderQueue = m_PreFocusLostRenderQueues[mat];
                    }
                }
            }
            else if(m_TrackSelectionView.State == View.eStateId.FOCUS_LOSING)
            {
                for (int i = 0; i < m_OverrideMaterials.Count; ++i)
                {
                    Material mat = m_OverrideMaterials[i];
                    if (mat != null)
                    {
                        if (m_PreFocusLostRenderQueues.ContainsKey(mat))
                        {
                            m_PreFocusLostRenderQueues[mat] = mat.renderQueue;
                        }
                        else
                        {
                            m_PreFocusLostRenderQueues.Add(mat, mat.renderQueue);
                        }
                        // Flattens queues to Unity's standard Geometry (2000) or Transparent
                        // (3000) values, removing any boost while focus is elsewhere; for example,
                        // 2450 becomes 2000 and 3005 becomes 3000.
                        if (mat.renderQueue < 3000)
                        {
                            mat.renderQueue = 2000;
                        }
                        else
                        {
                            mat.renderQueue = 3000;
                        }
                    }
                }
            }
        }
        else if(aSubject is UIToggleButton && m_GGTTrackDataItem != null)
        {
            // The click sound plays only when the toggle actually changes the stored flag.
            if (m_GGTTrackDataItem.IsReversed != (aSubject as UIToggleButton).m_ButtonOn)
            {
                AudioManager.Instance.PlaySFX( "GGT2_UI_GenericButton" );
            }
            m_GGTTrackDataItem.IsReversed = (aSubject as UIToggleButton).m_ButtonOn;
        }
    }
}

/*
 * Runs the animated store presentation for one pack and slides it to the screen centre for the
 * payoff. Init loads the pack's StorePackData, creates a video controller if the data has a video,
 * and walks the pack definition to collect train visuals and the track type. It then sets up the
 * box, title and glow, and pairs each train with the preview track controller at the same
 * position. PlayPresentation starts either the video or a voiceover delay, and either path then
 * presents the trains one by one through OnCurrentTrainPresentationDone. All three timers only
 * advance when Update ticks them, and m_IsActive gates every callback that would continue the
 * sequence.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.PackDefinitionModule;
using TelraTia.Voiceovers.VoiceoverResources;

public class StorePackPresentationController : MonoBehaviour
{
    /// <summary>
    /// Invoked by OnPayoffDelayDone once the slide to the centre has finished. OnDestroy clears it.
    /// </summary>
    public Action m_OnPayoffReadyToStart;

    /// <summary>
    /// Indexed in parallel with the enumeration order of m_TrainsDictionary, so the train at
    /// position i is placed on controller i. Init therefore needs at least as many controllers as
    /// the pack has trains.
    /// </summary>
    [SerializeField]
    protected List<StoreCharacterPreviewTrackController> m_StoreCharacterPreviewTrackController = new List<StoreCharacterPreviewTrackController>();

    [SerializeField]
    protected StorePackCardsController m_StorePackCardsController;

    [SerializeField]
    protected Transform m_StoreVideoControllerAnchor;

    [SerializeField]
    protected EliteUIPanel m_BoxSupportPanel;

    [SerializeField]
    protected Transform m_BuyButtonTransform;

    [SerializeField]
    protected Transform m_PurchasedButtonTransform;

    [SerializeField]
    protected Renderer m_BoxRenderer;

    [SerializeField]
    protected AlriLix m_TitleSprite;

    [SerializeField]
    protected BoxCollider m_TitleBoundColllider;

    [SerializeField]
    protected MeshRenderer m_TitleSpriteMeshRenderer;

    [SerializeField]
    protected Renderer m_GlowRenderer;

    protected StoreVideoController m_StoreVideoController;

    protected bool m_IsInit;

    protected bool m_IsActive;

    /// <summary>
    /// Filled by ProcessPackItem, keeping only the first visual for each train id. Its enumeration
    /// order fixes which preview controller and which card each train uses.
    /// </summary>
    protected Dictionary<GameEnums.eTrainIDs, TrainVisual> m_TrainsDictionary = new Dictionary<GameEnums.eTrainIDs, TrainVisual>();

    protected Timer m_DelayBetweenWholePackPresentationTimer = new Timer(DELAY_BETWEEN_WHOLE_PRESENTATION, false);

    protected Timer m_PayoffDelayTimer = new Timer(PAYOFF_DELAY, false);

    protected Timer m_PackVOPlayDelayTimer = new Timer(Pack_VO_Delay, false);

    protected string m_ItemId;

    /// <summary>
    /// Number of trains already presented in the current cycle, counting up from 0.
    /// </summary>
    protected int m_CurrentTrainPresentationCount;

    /// <summary>
    /// Controller index of the train being presented, counting down from the last. With 3 trains,
    /// the index goes 2, 1, 0 while the count goes 0, 1, 2.
    /// </summary>
    protected int m_CurrentTrainPresentationIndex;

    protected GameEnums.eTrackTypes m_TrackType;

    protected Material m_BoxMaterialCopy;

    protected Material m_GlowMaterialCopy;

    /// <summary>
    /// Local position captured when PrepareForPayoff starts; the payoff slide lerps from it.
    /// </summary>
    protected Vector3 m_PrePayoffLocalPosition;

    /// <summary>
    /// Same as the pre-payoff position but with x set to 0. The slide ends here.
    /// </summary>
    protected Vector3 m_PayoffLocalPosition;

    /// <summary>
    /// Kept so that ShowGlow, HideGlow and OnDestroy can kill a running fade before a new one
    /// starts.
    /// </summary>
    protected Tweener m_GlowTweener;



    protected const string STORE_PACK_SCRIPTABLE_OBJECT_PATH = "ScriptableObjects/StorePackScriptableObject";

    protected const string STORE_VIDEO_CONTROLLER_PREFAB_PATH = "Prefabs/Store/StoreVideoController";

    protected const string STORE_PACK_TITLE_ATLASES_PATH = "SpriteAtlases/StoreTitles/";

    protected const float DELAY_BETWEEN_WHOLE_PRESENTATION = 4.0f;

    protected const float PAYOFF_DELAY = 0.7f;

    protected const float Pack_VO_Delay = 2.0f;

    protected const float PACK_BOX_HIDDEN_X_POSITION = 1000.0f;

    protected static EaseFunction MOVE_TOWARD_SCREEN_CENTER_X_EASE_FUNCTION = DG.Tweening.Core.Easing.EaseManager.ToEaseFunction(MOVE_TOWARD_SCREEN_CENTER_X_EASE_TYPE);

    /// <summary>
    /// Ease type given to EaseManager.Evaluate for each tick of the payoff slide.
    /// </summary>
    protected static Ease MOVE_TOWARD_SCREEN_CENTER_X_EASE_TYPE = Ease.OutQuad;



    public List<StoreCharacterPreviewTrackController> StoreCharacterPreviewTrackControllers
    {
        get
        {
            return m_StoreCharacterPreviewTrackController;
        }
    }

    public StorePackCardsController StorePackCardsController
    {
        get
        {
            return m_StorePackCardsController;
        }
    }

    public StoreVideoController StoreVideoController
    {
        get
        {
            return m_StoreVideoController;
        }
    }



    /// <summary>
    /// The timers only advance when ticked here, so without this none of their callbacks would
    /// fire. The null checks are needed because OnDestroy nulls two of the timers.
    /// </summary>
    protected virtual void Update()
    {
        if (m_DelayBetweenWholePackPresentationTimer != null)
        {
            m_DelayBetweenWholePackPresentationTimer.Update();
        }
        if (m_PayoffDelayTimer != null)
        {
            m_PayoffDelayTimer.Update();
        }
        if (m_PackVOPlayDelayTimer != null)
        {
            m_PackVOPlayDelayTimer.Update();
        }
    }

    /// <summary>
    /// Clearing the callback and unsubscribing from the video lets nothing call back into a
    /// destroyed presenter. The material copies come from new Material in Init and SetupBox, so
    /// they are destroyed explicitly here.
    /// </summary>
    protected virtual void OnDestroy()
    {
        m_IsActive = false;
        m_OnPayoffReadyToStart = null;

        if (m_DelayBetweenWholePackPresentationTimer != null)
        {
            m_DelayBetweenWholePackPresentationTimer.Stop();
            m_DelayBetweenWholePackPresentationTimer = null;
        }

        if (m_StoreVideoController != null)
        {
            m_StoreVideoController.m_OnVideoCompleted -= OnVideoPresentationDone;
        }

        if (m_PackVOPlayDelayTimer != null)
        {
            m_PackVOPlayDelayTimer.Stop();
            m_PackVOPlayDelayTimer = null;
        }

        if (m_BoxMaterialCopy != null)
        {
            Destroy(m_BoxMaterialCopy);
            m_BoxMaterialCopy = null;
        }

        if (m_GlowMaterialCopy != null)
        {
            Destroy(m_GlowMaterialCopy);
            m_GlowMaterialCopy = null;
        }

        if (m_GlowTweener != null)
        {
            m_GlowTweener.Kill();
            m_GlowTweener = null;
        }
    }

    /// <summary>
    /// Runs only once, because m_IsInit makes later calls no-ops. The order matters: the video
    /// controller must exist before the cards decide whether to start hidden, and trains must be
    /// collected before they are assigned to controllers.
    /// </summary>
    public virtual void Init(string itemId)
    {
        if (!m_IsInit)
        {
            m_ItemId = itemId;

            StorePackScriptableObject.StorePackData storePackData = null;

            StorePackScriptableObject storePackScriptableObject = UnityEngine.Resources.Load<StorePackScriptableObject>(STORE_PACK_SCRIPTABLE_OBJECT_PATH);
            if (storePackScriptableObject != null)
            {
                storePackData = storePackScriptableObject.GetStorePackData(m_ItemId);
            }

            // Leaves m_StoreVideoController null when the pack has no video. Every later check
            // uses that null to choose the voiceover path instead.
            TryLoadVideo(storePackData);

            for (int i = 0; i < m_StoreCharacterPreviewTrackController.Count; i++)
            {
                m_StoreCharacterPreviewTrackController[i].Init();
            }

            ProcessWholePack();

            SetupBox(storePackData);

            SetupTitles(storePackData);



            if (m_GlowRenderer != null)
            {
                // Copying the material gives this object its own glow material. It must exist
                // before HideGlow, which returns early without it.
                m_GlowMaterialCopy = new Material(m_GlowRenderer.material);
                m_GlowRenderer.material = m_GlowMaterialCopy;
            }

            // Snaps the glow alpha to 0 so it starts invisible until PlayPresentation fades it in.
            HideGlow(true);



            int count = 0;
            foreach (KeyValuePair<GameEnums.eTrainIDs, TrainVisual> kvp in m_TrainsDictionary)
            {
                TrainVisual trainVisual = kvp.Value;

                trainVisual.Init(null);

                m_StoreCharacterPreviewTrackController[count].SetTrainToAppearanceAnchor(trainVisual);

                count++;
            }

            if (m_StorePackCardsController != null)
            {
                m_StorePackCardsController.Init(m_TrainsDictionary);

                // When a video exists the cards start hidden, so the video is shown first.
                if (m_StoreVideoController != null)
                {
                    m_StorePackCardsController.Hide(true);
                }
            }

            m_DelayBetweenWholePackPresentationTimer.IsHandlingPauseManager = true;
            m_DelayBetweenWholePackPresentationTimer.m_OnDone = OnDelayBetweenWholePackPresentationDone;

            m_PayoffDelayTimer.IsHandlingPauseManager = true;
            // Each tick of the payoff timer moves the object a step toward the screen centre.
            m_PayoffDelayTimer.m_OnUpdate = UpdateMoveTowardScreenCenterX;
            m_PayoffDelayTimer.m_OnDone = OnPayoffDelayDone;

            m_PackVOPlayDelayTimer.m_OnDone = OnVODelayDone;

            m_IsInit = true;

            // If PlayPresentation was called before Init, m_IsActive is already true and the
            // presentation starts here, snapped.
            OnInitialisationDone();
        }
    }

    /// <summary>
    /// Resets the counters so every run starts from the last train. If called before Init, it only
    /// sets m_IsActive, and Init resumes the run later.
    /// </summary>
    public virtual void PlayPresentation(bool snap)
    {
        m_IsActive = true;
        m_CurrentTrainPresentationCount = 0;
        m_CurrentTrainPresentationIndex = m_TrainsDictionary.Count - 1;

        if (m_IsInit)
        {
            ShowTracks(snap);
            ShowGlow(snap);

            if (m_StoreVideoController != null)
            {
                if (m_StorePackCardsController != null)
                {
                    m_StorePackCardsController.Hide(false);
                }

                m_StoreVideoController.Show(false);
                // Completion of the video reaches OnVideoPresentationDone, which starts the first
                // train.
                m_StoreVideoController.Play();
            }
            else
            {
                // After the delay, OnVODelayDone plays the pack voiceover, and that voiceover's
                // callback starts the first train.
                m_PackVOPlayDelayTimer.Start();
            }
        }
    }

    /// <summary>
    /// Clearing m_IsActive makes any pending PlayNextTrainPresentation or whole-pack delay callback
    /// do nothing. The counters are kept, so the current train can be sent back to its anchor.
    /// </summary>
    public virtual void StopPresentation()
    {
        m_IsActive = false;

        if (m_DelayBetweenWholePackPresentationTimer != null)
        {
            m_DelayBetweenWholePackPresentationTimer.Stop();
        }

        if (m_PackVOPlayDelayTimer != null)
        {
            m_PackVOPlayDelayTimer.Stop();
        }
        
        if (m_IsInit)
        {
            HideGlow(false);

            if (m_StoreVideoController != null)
            {
                m_StoreVideoController.Stop();
                m_StoreVideoController.Show(false);

                if (m_StorePackCardsController != null)
                {
                    m_StorePackCardsController.Hide(false);
                }
            }

            MoveCurrentTrainToTrainAnchor();

            for (int i = 0; i < m_StoreCharacterPreviewTrackController.Count; i++)
            {
                // Unsubscribes from every controller, so a train that finishes after the stop
                // cannot advance the sequence.
                m_StoreCharacterPreviewTrackController[i].m_OnPresentationDone -= OnCurrentTrainPresentationDone;
            }
        }
    }

    public virtual void HideAll()
    {
        StopPresentation();

        if (m_DelayBetweenWholePackPresentationTimer != null)
        {
            m_DelayBetweenWholePackPresentationTimer.Stop();
        }

        for (int i = 0; i < m_StoreCharacterPreviewTrackController.Count; i++)
        {
            m_StoreCharacterPreviewTrackController[i].Hide(false, null);
        }

        if (m_StoreVideoController != null)
        {
            m_StoreVideoController.Hide(false);
        }

        if (m_StorePackCardsController != null)
        {
            m_StorePackCardsController.Hide(false);
        }

        // The same three reparentings are repeated in PrepareForPayoff, before the support panel
        // is hidden.
        m_TitleSprite.transform.parent = m_BoxSupportPanel.transform;
        m_BuyButtonTransform.parent = m_BoxSupportPanel.transform;
        m_PurchasedButtonTransform.parent = m_BoxSupportPanel.transform;

        m_BoxSupportPanel.Hide(false, true);
    }

    /// <summary>
    /// Stops the loop and shows every track and the cards instead of the video. It then starts the
    /// payoff timer, which slides this object to x = 0 and fires m_OnPayoffReadyToStart when it is
    /// done.
    /// </summary>
    public virtual void PrepareForPayoff()
    {
        StopPresentation();

        if (m_DelayBetweenWholePackPresentationTimer != null)
        {
            m_DelayBetweenWholePackPresentationTimer.Stop();
        }

        if (m_StoreVideoController != null)
        {
            m_StoreVideoController.Hide(false);
        }

        for (int i = 0; i < m_StoreCharacterPreviewTrackController.Count; i++)
        {
            m_StoreCharacterPreviewTrackController[i].Show(false);
            m_StoreCharacterPreviewTrackController[i].PrepareForPayoff();
            // Each controller places its own train at its payoff anchor.
            m_StoreCharacterPreviewTrackController[i].MoveToPayoffAnchor();
        }

        if (m_StorePackCardsController != null)
        {
            m_StorePackCardsController.Show(false);
        }

        m_TitleSprite.transform.parent = m_BoxSupportPanel.transform;
        m_BuyButtonTransform.parent = m_BoxSupportPanel.transform;
        m_PurchasedButtonTransform.parent = m_BoxSupportPanel.transform;

        m_BoxSupportPanel.Hide(false, true);

        if (m_PayoffDelayTimer != null)
        {
            m_PrePayoffLocalPosition = transform.localPosition;
            // Only x changes. For example, a local position of (5, 1, 2) gives the target (0, 1,
            // 2).
            m_PayoffLocalPosition = new Vector3(0, m_PrePayoffLocalPosition.y, m_PrePayoffLocalPosition.z);
            m_PayoffDelayTimer.Start();
        }
    }



    protected virtual void TryLoadVideo(StorePackScriptableObject.StorePackData storePackData)
    {
        if (storePackData != null && storePackData.VideoResource != null)
        {
            // The prefab is parented under the anchor with an identity local transform, so it
            // takes on the anchor's placement.
            m_StoreVideoController = Instantiate(UnityEngine.Resources.Load<StoreVideoController>(STORE_VIDEO_CONTROLLER_PREFAB_PATH));
            m_StoreVideoController.transform.parent = m_StoreVideoControllerAnchor;
            m_StoreVideoController.transform.localPosition = Vector3.zero;
            m_StoreVideoController.transform.localEulerAngles = Vector3.zero;
            m_StoreVideoController.transform.localScale = Vector3.one;
            m_StoreVideoController.Init(m_ItemId, storePackData);
            m_StoreVideoController.m_OnVideoCompleted += OnVideoPresentationDone;
        }
    }

    protected virtual void ProcessWholePack()
    {
        // With a null or empty item id no trains are collected, so there is nothing to present.
        if (!string.IsNullOrEmpty(m_ItemId))
        {
            Pack pack = Singleton<PackDefinition>.Instance.GetPack(m_ItemId);

            ProcessPack(pack);
        }
    }

    /// <summary>
    /// Walks the pack tree depth first. An item that names another pack is expanded, and any other
    /// item is treated as a leaf.
    /// </summary>
    protected void ProcessPack(Pack pack)
    {
        if (pack != null)
        {
            foreach (PackItem packItem in pack.Items)
            {
                string name = packItem.Name;
                Pack childPack = null;
                // An item carrying the pack's own name is not looked up as a pack. This stops the
                // pack from expanding into itself.
                if (name != pack.Name)
                {
                    childPack = Singleton<PackDefinition>.Instance.GetPack(name);
                }

                if (childPack != null)
                {
                    ProcessPack(childPack);
                }
                else
                {
                    ProcessPackItem(name);
                }
            }
        }
    }

    /// <summary>
    /// A train name adds its visual only the first time it is seen. A repeated train name falls
    /// through to the track lookup instead of returning.
    /// </summary>
    protected void ProcessPackItem(string packItemName)
    {
        if (GameConstants.TRAIN_PACK_ITEM_NAME_TO_TRAIN_IDS.ContainsKey(packItemName))
        {
            GameEnums.eTrainIDs trainId = GameConstants.TRAIN_PACK_ITEM_NAME_TO_TRAIN_IDS[packItemName];
            if (!m_TrainsDictionary.ContainsKey(trainId))
            {
                TrainVisual trainVisual = ApplicationServices.Instance.TrainResourcesService.GetTrainVisualInstance(trainId);
                m_TrainsDictionary.Add(trainId, trainVisual);
                return;
            }
        }

        if (GameConstants.TRACK_PACK_ITEM_NAME_TO_TRACK_ID.ContainsKey(packItemName))
        {
            // The last track item met in the walk wins. ShowGlow reads this value to choose the
            // glow strength.
            m_TrackType = GameConstants.TRACK_PACK_ITEM_NAME_TO_TRACK_ID[packItemName];
        }
    }

    protected virtual void SetupBox(StorePackScriptableObject.StorePackData storePackData)
    {
        if (m_BoxRenderer != null && storePackData != null)
        {
            // The material is copied so the ramp texture changes only this box, and OnDestroy
            // destroys the copy.
            m_BoxMaterialCopy = new Material(m_BoxRenderer.material);
            m_BoxMaterialCopy.SetTexture("_RampTex", storePackData.BoxColorRamp);
            m_BoxRenderer.material = m_BoxMaterialCopy;
        }
    }

    protected virtual void SetupTitles(StorePackScriptableObject.StorePackData storePackData)
    {
        if (storePackData != null)
        {
            string language = LocalizationManager.Instance.Language;

            // A prefix "P" with language "L" loads "SpriteAtlases/StoreTitles/PL/PLData" and the
            // sprite id "PL", so every language needs its own atlas.
            string collectionId = storePackData.TitleCollectionPrefix + language;
            AlriLixAtlasData alriLixAtlasData = UnityEngine.Resources.Load<AlriLixAtlasData>(STORE_PACK_TITLE_ATLASES_PATH + collectionId + "/" + collectionId + "Data");

            string spriteId = storePackData.TitleIdPrefix + language;
            m_TitleSprite.SwitchCollectionAndSprite(alriLixAtlasData, spriteId);

            ResizeTitle();
        }
    }

    /// <summary>
    /// Shrinks the title only when it is wider than its bounding collider, and never enlarges it.
    /// For example, a title 6 wide in a collider 4 wide gives a ratio of 1.5, and dividing the
    /// whole scale by 1.5 makes it 4 wide.
    /// </summary>
    protected void ResizeTitle()
    {
        if (m_TitleSpriteMeshRenderer != null && m_TitleBoundColllider != null)
        {
            float ratioX = m_TitleSpriteMeshRenderer.bounds.size.x / m_TitleBoundColllider.bounds.size.x;
            if (ratioX > 1.0f)
            {
                m_TitleSpriteMeshRenderer.transform.localScale /= ratioX;
            }
        }
    }

    protected virtual void OnInitialisationDone()
    {
        if (m_IsActive)
        {
            PlayPresentation(true);
        }
    }

    protected virtual void ShowTracks(bool snap)
    {
        for (int i = 0; i < m_StoreCharacterPreviewTrackController.Count; i++)
        {
            m_StoreCharacterPreviewTrackController[i].Show(snap);
        }
    }

    protected virtual void HideTracks(bool snap)
    {
        for (int i = 0; i < m_StoreCharacterPreviewTrackController.Count; i++)
        {
            m_StoreCharacterPreviewTrackController[i].Hide(snap, null);
        }
    }

    protected virtual void ShowGlow(bool snap)
    {
        if (m_GlowMaterialCopy == null)
        {
            return;
        }

        // The old fade is killed first, so two tweens never fight over the same alpha.
        if (m_GlowTweener != null)
        {
            m_GlowTweener.Kill();
        }

        // SIMPLE tracks get a faint glow of alpha 0.3. Every other track type gets full alpha.
        float to = m_TrackType == GameEnums.eTrackTypes.SIMPLE ? 0.3f : 1.0f;

        if (snap)
        {
            Color color = m_GlowMaterialCopy.GetColor("_Color");
            color.a = to;
            m_GlowMaterialCopy.SetColor("_Color", color);
        }
        else
        {
            // The fade runs for PAYOFF_DELAY seconds, the same length as the payoff slide.
            m_GlowTweener = m_GlowMaterialCopy.DOFade(to, "_Color", PAYOFF_DELAY)
                .SetEase(Ease.InOutQuad);
        }
    }

    protected virtual void HideGlow(bool snap)
    {
        if (m_GlowMaterialCopy == null)
        {
            return;
        }

        if (m_GlowTweener != null)
        {
            m_GlowTweener.Kill();
        }

        if (snap)
        {
            Color color = m_GlowMaterialCopy.GetColor("_Color");
            color.a = 0.0f;
            m_GlowMaterialCopy.SetColor("_Color", color);
        }
        else
        {
            m_GlowTweener = m_GlowMaterialCopy.DOFade(0.0f, "_Color", PAYOFF_DELAY);
        }
    }

    /// <summary>
    /// The voiceover parameter is never read. It exists so this method can be passed as the
    /// voiceover completion callback in OnVODelayDone.
    /// </summary>
    protected virtual void PlayNextTrainPresentation(VoiceoverResource voiceoverResource = null)
    {
        if (m_IsActive && m_TrainsDictionary.Count > m_CurrentTrainPresentationCount)
        {
            // Subscribing to the controller's done event is what moves the sequence on to
            // OnCurrentTrainPresentationDone. The card with the same index gets focus, so the card
            // and the train stay paired.
            m_StoreCharacterPreviewTrackController[m_CurrentTrainPresentationIndex].m_OnPresentationDone += OnCurrentTrainPresentationDone;
            m_StoreCharacterPreviewTrackController[m_CurrentTrainPresentationIndex].MoveToPresentationAnchor();
            if (m_StorePackCardsController != null)
            {
                m_StorePackCardsController.FocusOnCard(m_CurrentTrainPresentationIndex);
            }
        }
    }

    protected virtual void MoveCurrentTrainToTrainAnchor()
    {
        // The guard keeps the index valid. With no trains, or once a cycle has been counted out,
        // nothing moves.
        if (m_TrainsDictionary.Count > m_CurrentTrainPresentationCount)
        {
            m_StoreCharacterPreviewTrackController[m_CurrentTrainPresentationIndex].MoveToTrainAnchor();
            if (m_StorePackCardsController != null)
            {
                m_StorePackCardsController.RemoveFocus();
            }
        }
    }

    protected virtual void OnCurrentTrainPresentationDone()
    {
        // Unsubscribing first lets each controller's event advance the sequence only once.
        m_StoreCharacterPreviewTrackController[m_CurrentTrainPresentationIndex].m_OnPresentationDone -= OnCurrentTrainPresentationDone;

        MoveCurrentTrainToTrainAnchor();

        m_CurrentTrainPresentationCount++;

        m_CurrentTrainPresentationIndex--;
        // With 2 trains, the second completion brings the count to 2. It then resets to 0 with the
        // index at 1 and starts the delay before the whole pack is shown again.
        if (m_CurrentTrainPresentationCount >= m_TrainsDictionary.Count)
        {
            m_CurrentTrainPresentationCount = 0;
            m_CurrentTrainPresentationIndex = m_TrainsDictionary.Count - 1;
            m_DelayBetweenWholePackPresentationTimer.Start();
        }
        else
        {
            PlayNextTrainPresentation(null);
        }
    }

    protected void OnVideoPresentationDone()
    {
        PlayNextTrainPresentation(null);
    }

    /// <summary>
    /// Re-shows the video and hides the cards after the pause between cycles, but only while the
    /// presentation is active and a video exists.
    /// </summary>
    protected void OnDelayBetweenWholePackPresentationDone()
    {
        if (m_IsActive && m_StoreVideoController != null)
        {
            if (m_StorePackCardsController != null)
            {
                m_StorePackCardsController.Hide(false);
            }
            m_StoreVideoController.Show(false);
        }
    }
    
    protected void UpdateMoveTowardScreenCenterX()
    {
        // Maps the timer's linear progress through the OutQuad ease. A timer ratio of 0.5 gives
        // 0.75, so from x = 5 the object sits at x = 1.25.
        float ratio = DG.Tweening.Core.Easing.EaseManager.Evaluate(MOVE_TOWARD_SCREEN_CENTER_X_EASE_TYPE, MOVE_TOWARD_SCREEN_CENTER_X_EASE_FUNCTION,
            m_PayoffDelayTimer.Ratio, 1f, 0, 0);
        transform.localPosition = Vector3.Lerp(m_PrePayoffLocalPosition, m_PayoffLocalPosition, ratio);
    }

    protected void OnVODelayDone()
    {
        m_PackVOPlayDelayTimer.Stop();

        // The voiceover is looked up by the pack's item id. PlayNextTrainPresentation runs as its
        // completion callback and starts the first train.
        VOController.PlayVoiceOver(GameConstants.PACK_IDS_TO_STORE_VO[m_ItemId], PlayNextTrainPresentation, 0f, string.Empty, null);
    }

    protected void OnPayoffDelayDone()
    {
        // Snaps to the exact target, because the last eased tick may stop just short of x = 0.
        transform.localPosition = m_PayoffLocalPosition;
        if (m_OnPayoffReadyToStart != null)
        {
            m_OnPayoffReadyToStart();
        }
    }
}

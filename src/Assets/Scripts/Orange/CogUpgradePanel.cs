/// <summary>
/// Fills a character card with one train's name, stat cogs and evolution stage, and drives a
/// pulsing white highlight on its empty cog sockets. Initalize hooks the fade-in timer callbacks,
/// loads the character data and builds the visuals. It then copies the empty-cog material into a
/// private white-pulse material and evolves the card to the stage that matches the cog pieces
/// collected. ActivateCogWhitePulse puts that material on the empty sockets, resets its alpha to
/// zero and can start the timer. While the timer runs, its update callback raises the alpha. When
/// it finishes, Update takes over with a sine pulse. OnDestroy removes the two callbacks that
/// Initalize added.
/// </summary>
public class CogUpgradePanel : CharacterCard
{
    /// <summary>
    /// Multiplies elapsed seconds inside the sine, so one full pulse takes 2π / 1.2 ≈ 5.24 seconds.
    /// </summary>
    protected const float WHITE_PULSE_SPEED = 1.2f;
    protected const float WHITE_PULSE_FADE_IN_DURATION = 0.35f;

    [UnityEngine.SerializeField]
    protected UnityEngine.Material m_MetalEvolutionMaterial;

    /// <summary>
    /// Set only when the fade-in finishes and cleared by ActivateCogWhitePulse; it gates the sine
    /// pulse in Update.
    /// </summary>
    protected bool m_UpdateWhitePulse;
    protected float m_WhitePulseRatio;
    /// <summary>
    /// Seconds fed to the sine; OnWhitePulseFadeInDone resets it to 1 rather than 0.
    /// </summary>
    protected float m_WhitePulseTime;

    /// <summary>
    /// A per-panel copy made in Initalize, so changing its alpha leaves m_EmptyStatCogMaterial
    /// untouched. It is null until Initalize runs, so ActivateCogWhitePulse must come after
    /// Initalize.
    /// </summary>
    protected UnityEngine.Material m_WhitePulseMaterial;
    protected Timer m_WhiteFlashFadeInTimer = new Timer(WHITE_PULSE_FADE_IN_DURATION, false);

    public System.Collections.Generic.List<CharacterCard.CogStat> StartingBoostCogs
    {
        get { return m_StartingSpeedCogStats; }
    }

    public System.Collections.Generic.List<CharacterCard.CogStat> AccelerationCogStats
    {
        get { return m_AccelerationCogStats; }
    }

    public System.Collections.Generic.List<CharacterCard.CogStat> BoostCogStats
    {
        get { return m_BoostCogStats; }
    }

    protected override void Update()
    {
        base.Update();
        // The timer's update and done callbacks fire from this per-frame tick.
        m_WhiteFlashFadeInTimer.Update();

        if (m_UpdateWhitePulse)
        {
            // The pulse is computed before time advances, so the first pulse frame uses time 1.
            UpdateWhitePulse();
            m_WhitePulseTime += UnityEngine.Time.deltaTime;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unhooks the handlers added in Initalize.
        m_WhiteFlashFadeInTimer.m_OnDone -= OnWhitePulseFadeInDone;
        m_WhiteFlashFadeInTimer.m_OnUpdate -= OnFadeInWhitePulseUpdate;
    }

    public override void Initalize(GameEnums.eTrainIDs id, bool showTrial = false)
    {
        m_WhiteFlashFadeInTimer.IsHandlingPauseManager = true;
        m_WhiteFlashFadeInTimer.m_OnUpdate += OnFadeInWhitePulseUpdate;
        m_WhiteFlashFadeInTimer.m_OnDone += OnWhitePulseFadeInDone;

        m_CharacterScriptableObjectData = ApplicationServices.Instance.CharactersService.CharacterScriptableObject.GetData(id);
        m_CharacterData = ApplicationServices.Instance.CharactersService.CharacterDatas.GetData(id);
        m_CharacterData.LoadAll();
        m_ID = id;

        string characterAbbrieviatedLocalized =
            LocalizationManager.Instance.GetLocalizedString(GameConstants.TRAIN_IDS_TO_LOCALIZED_ABBEVIATED_NAME_KEY[m_CharacterScriptableObjectData.CharacterID]);

        // These two ids show the localized abbreviated name, and every other id shows the raw
        // character name. The shadow text always matches the main text.
        if (m_CharacterScriptableObjectData.CharacterID == GameEnums.eTrainIDs.STREAMLINED_LORVOLIA
            || m_CharacterScriptableObjectData.CharacterID == GameEnums.eTrainIDs.STREAMLINED_GORDON)
        {
            m_CharacterNameTextMesh.text = characterAbbrieviatedLocalized;
            m_CharacterNameTextMeshShadow.text = characterAbbrieviatedLocalized;
        }
        else
        {
            m_CharacterNameTextMesh.text = m_CharacterScriptableObjectData.CharacterName;
            m_CharacterNameTextMeshShadow.text = m_CharacterScriptableObjectData.CharacterName;
        }

        SwitchBoostTypeSprite();
        SetEvolutionRampTextures();
        SetupStatVisuals();
        SetupTextureVisuals();

        // Created after the stat visuals are set up; SetupWhitePulseMaterial later assigns it to
        // the empty sockets.
        m_WhitePulseMaterial = new UnityEngine.Material(m_EmptyStatCogMaterial);
        m_CachedTransparentMaterials.Add(m_WhitePulseMaterial);
        // The evolution stage comes from the count of collected cog pieces.
        EvolveTo(CharactersService.GetCharacterEvolution(m_CharacterData.CogPiecesCollected));
    }

    /// <summary>
    /// Searches starting speed, then acceleration, then boost, and returns the first inactive cog
    /// whose index is below that category's maximum. For example, with a maximum of 3 and cogs 0–2
    /// active, cog 3 is skipped and the search moves on to acceleration.
    /// </summary>
    public UnityEngine.Vector3 GetFirstOpenSocketPosition()
    {
        // Starting Boost
        for (int i = 0; i < m_StartingSpeedCogStats.Count; i++)
        {
            if (m_StartingSpeedCogStats[i].StatCog.gameObject.activeSelf == false && i < m_CharacterScriptableObjectData.MaximumStartingSpeedStat)
            {
                return m_StartingSpeedCogStats[i].StatCog.transform.position;
            }
        }

        // Acceleration
        for (int i = 0; i < m_AccelerationCogStats.Count; i++)
        {
            if (m_AccelerationCogStats[i].StatCog.gameObject.activeSelf == false && i < m_CharacterScriptableObjectData.MaximumAccelerationStat)
            {
                return m_AccelerationCogStats[i].StatCog.transform.position;
            }
        }

        // Boost
        for (int i = 0; i < m_BoostCogStats.Count; i++)
        {
            if (m_BoostCogStats[i].StatCog.gameObject.activeSelf == false && i < m_CharacterScriptableObjectData.MaximumBoostStat)
            {
                return m_BoostCogStats[i].StatCog.transform.position;
            }
        }

        // A NaN vector means no open socket. Callers must test it with float.IsNaN, because NaN
        // never compares equal.
        return new UnityEngine.Vector3(float.NaN, float.NaN, float.NaN);
    }

    /// <summary>
    /// Stopping the timer and zeroing the alpha before fading in makes every activation start from
    /// fully transparent. Passing false leaves the pulse off with alpha 0.
    /// </summary>
    public void ActivateCogWhitePulse(bool isActive)
    {
        SetupWhitePulseMaterial();
        m_WhiteFlashFadeInTimer.Stop();

        m_UpdateWhitePulse = false;
        m_WhitePulseRatio = 0f;
        m_WhitePulseMaterial.SetFloat("_ColorOverrideAlpha", m_WhitePulseRatio);

        if (isActive)
            FadeInWhitePulse();
    }

    protected void FadeInWhitePulse()
    {
        m_WhiteFlashFadeInTimer.Start();
    }

    protected void OnFadeInWhitePulseUpdate()
    {
        // The timer's ratio is used directly as the alpha during the fade-in.
        m_WhitePulseMaterial.SetFloat("_ColorOverrideAlpha", m_WhiteFlashFadeInTimer.Ratio);
    }

    protected void OnWhitePulseFadeInDone()
    {
        m_UpdateWhitePulse = true;
        // Starting at time 1 gives (sin(1.2) + 1) / 2 ≈ 0.966 on the first pulse frame, close to
        // the full alpha the fade-in ends on.
        m_WhitePulseTime = 1f;
        m_WhitePulseRatio = 1f;
    }

    protected void UpdateWhitePulse()
    {
        // For example, a time of 2.5 gives sin(3.0) ≈ 0.141, which maps to a ratio of ≈ 0.571.
        m_WhitePulseRatio = (UnityEngine.Mathf.Sin(m_WhitePulseTime * WHITE_PULSE_SPEED) + 1f) / 2f;          // remap from [-1,1] => [0,1]
        m_WhitePulseMaterial.SetFloat("_ColorOverrideAlpha", m_WhitePulseRatio);
    }

    /// <summary>
    /// Unlike GetFirstOpenSocketPosition, this does not check the category maximum, so every
    /// inactive socket gets the pulse material. Active sockets are set back to the shared empty
    /// material.
    /// </summary>
    protected void SetupWhitePulseMaterial()
    {
        // Starting Boost
        for (int i = 0; i < m_StartingSpeedCogStats.Count; i++)
        {
            if (m_StartingSpeedCogStats[i].StatCog.gameObject.activeSelf == false)
            {
                m_StartingSpeedCogStats[i].EmptyCog.sharedMaterial = m_WhitePulseMaterial;
            }
            else
            {
                m_StartingSpeedCogStats[i].EmptyCog.sharedMaterial = m_EmptyStatCogMaterial;
            }
        }

        // Acceleration
        for (int i = 0; i < m_AccelerationCogStats.Count; i++)
        {
            if (m_AccelerationCogStats[i].StatCog.gameObject.activeSelf == false)
            {
                m_AccelerationCogStats[i].EmptyCog.sharedMaterial = m_WhitePulseMaterial;
            }
            else
            {
                m_AccelerationCogStats[i].EmptyCog.sharedMaterial = m_EmptyStatCogMaterial;
            }
        }

        // Boost
        for (int i = 0; i < m_BoostCogStats.Count; i++)
        {
            if (m_BoostCogStats[i].StatCog.gameObject.activeSelf == false)
            {
                m_BoostCogStats[i].EmptyCog.sharedMaterial = m_WhitePulseMaterial;
            }
            else
            {
                m_BoostCogStats[i].EmptyCog.sharedMaterial = m_EmptyStatCogMaterial;
            }
        }
    }

    protected override void SwitchBoostTypeSprite()
    {
        // The sprite name is built from the train's boost type asset name. The second sprite adds
        // BOOST_TYPE_NAME_SUFFIX to the same name.
        m_BoostTypeSprite.SwitchSprite($"High_Card{GameConstants.BOOST_TYPE_ASSET_NAME[GameConstants.TRAIN_IDS_TO_BOOST_TYPE[m_ID]]}");
        m_BoostTypeOLSprite.SwitchSprite($"High_Card{GameConstants.BOOST_TYPE_ASSET_NAME[GameConstants.TRAIN_IDS_TO_BOOST_TYPE[m_ID]]}{BOOST_TYPE_NAME_SUFFIX}");
    }

    /// <summary>
    /// Left empty so that this card keeps its materials when the base class switches to metal
    /// shaders.
    /// </summary>
    protected override void ChangeToMetalShader(UnityEngine.Material metalShader)
    {
        // The CogUpgradePanel class doesn't need to change to metal shaders
    }
}

/// <summary>
/// Grades the device as LOW, MID or HIGH and records that grade for every feature id, so
/// GetTierForFeature gives one answer for all features after Init and LOW before it.
/// CheckDeviceTier reads benchmark scores: render below 5 is LOW, below 10 MID, else HIGH; load
/// below 750 is HIGH, below 1500 MID, else LOW. The worse of the two is kept and written back, so
/// render 12 and load 900 give MID. Init then sets quality level 0 and caps shader LOD at 100 with
/// quarter-size textures for LOW, or at 200 otherwise.
/// </summary>
public class TierService:GGTService
{
    public enum eDeviceTier
    {
        NONE = -1,
        LOW,
        MID,
        HIGH,
        TIER_0 = LOW
    }

    public enum eFeatureID
    {
        TRACK_DEFINITION,
        OPTIONAL_VFX,
        SCALABLE_VFX,
        TRACK_CURVE_DETECTION,
        PROPS,
        BUFFER
    }

    public const int SHADER_LOD_LOW = 100;
    public const int SHADER_LOD_HIGH = 200;

    [UnityEngine.SerializeField]
    protected bool m_ForceEditorTierLevel = false;

    [UnityEngine.SerializeField]
    protected int m_LowEndGate = 512;
    [UnityEngine.SerializeField]
    protected int m_MidEndGate = 1024;

    protected eDeviceTier m_CurrentDeviceTier = eDeviceTier.HIGH;
    public eDeviceTier CurrentTier
    {
        get
        {
            return m_CurrentDeviceTier;
        }
    }
    [UnityEngine.SerializeField]
    protected int m_LoadingHighEndGate  = 750;
    [UnityEngine.SerializeField]
    protected int m_LoadingMidEndGate   = 1500;
    [UnityEngine.SerializeField]
    protected int m_RenderingLowEndGate  = 5;
    [UnityEngine.SerializeField]
    protected int m_RenderingMidEndGate  = 10;

    [UnityEngine.SerializeField]
    protected eDeviceTier m_EditorTierLevel = eDeviceTier.MID;

    protected System.Collections.Generic.Dictionary<eFeatureID, eDeviceTier> m_FeatureToTier = new System.Collections.Generic.Dictionary<eFeatureID, eDeviceTier>();   
    override public void Init()
    {
        base.Init();

        CheckDeviceTier();
        InitializeShaderLOD();
        InitializeOptionalVFX();
        InitializeScalableVFX();
        InitializeBezierTrackDefinition();
        InitializeTrackCurveDetection();
        InitializeProps();
        InitializeBuffer();
    }

    public eDeviceTier GetTierForFeature(eFeatureID feature)
    {
        if(m_FeatureToTier.ContainsKey(feature))
        {
            return m_FeatureToTier[feature];
        }
        return eDeviceTier.LOW;
    }

    protected void CheckDeviceTier() 
    {
        CheckDeviceTierAndroid();
    }

    protected void InitializeShaderLOD()
    {
        UnityEngine.QualitySettings.SetQualityLevel(0);

        switch(m_CurrentDeviceTier)
        {
            case eDeviceTier.LOW:
                {
                    UnityEngine.Shader.globalMaximumLOD = SHADER_LOD_LOW;
                    UnityEngine.QualitySettings.masterTextureLimit = 2;

                    break;
                }

            case eDeviceTier.MID:
            case eDeviceTier.HIGH:
                {
                    UnityEngine.Shader.globalMaximumLOD = SHADER_LOD_HIGH;
                    break;
                }
        }
    }

    protected void InitializeOptionalVFX()
    {
        m_FeatureToTier[eFeatureID.OPTIONAL_VFX] = m_CurrentDeviceTier;
    }

    protected void InitializeScalableVFX()
    {
        m_FeatureToTier[eFeatureID.SCALABLE_VFX] = m_CurrentDeviceTier;
    }

    protected void InitializeBezierTrackDefinition()
    {
        m_FeatureToTier[eFeatureID.TRACK_DEFINITION] = m_CurrentDeviceTier;
    }

    protected void InitializeTrackCurveDetection()
    {
        m_FeatureToTier[eFeatureID.TRACK_CURVE_DETECTION] = m_CurrentDeviceTier;
    }

    protected void InitializeProps()
    {
        m_FeatureToTier[eFeatureID.PROPS] = m_CurrentDeviceTier;
    }

    protected void InitializeBuffer()
    {
        m_FeatureToTier[eFeatureID.BUFFER] = m_CurrentDeviceTier;
    }

    protected void CheckDeviceTierIOS()
    {
        if (HardwareManager.Instance.IsWorstOrEqualInMemoryThen(m_LowEndGate))
        {
            m_CurrentDeviceTier = eDeviceTier.LOW;
        }
        else if(HardwareManager.Instance.IsWorstOrEqualInMemoryThen(m_MidEndGate))
        {
            m_CurrentDeviceTier = eDeviceTier.MID;
        }
        else
        {
            m_CurrentDeviceTier = eDeviceTier.HIGH;
        }
    }

    protected void CheckDeviceTierAndroid()
    {
        int renderScore = TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.RenderScore;
        eDeviceTier renderTier = renderScore < m_RenderingLowEndGate 
            ? eDeviceTier.LOW 
            : renderScore < m_RenderingMidEndGate  ? eDeviceTier.MID : eDeviceTier.HIGH;

        int loadScore = TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.LoadScore;
        eDeviceTier loadTier = (loadScore < m_LoadingHighEndGate) 
            ? eDeviceTier.HIGH 
            : loadScore < m_LoadingMidEndGate ? eDeviceTier.MID : eDeviceTier.LOW;

        m_CurrentDeviceTier = (eDeviceTier)System.Math.Min((int)renderTier, (int)loadTier);
        TelraTia.GoGoLorvolia.Benchmarks.BenchmarkStatistics.DeviceTier = (int)m_CurrentDeviceTier;
    }
}

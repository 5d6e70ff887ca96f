using System;
using UnityEngine;

/// <summary>
/// All the settings of an AlriLixAtlasBuilder build: shader, filtering, scale, packing, padding, dicing, vertices,
/// tolerances, compression and file names.
/// </summary>
[Serializable]
public class AlriLixAtlasBuildSettings
{
    [HideInInspector] [SerializeField] bool m_IsInitialized = false;
    [HideInInspector] [SerializeField] AlriLixAtlasBuilder.eShaderType m_ShaderType = AlriLixAtlasBuilder.eShaderType.BLEND_ALPHA;
    [HideInInspector] [SerializeField] Shader m_CustomShader = null;
    [HideInInspector] [SerializeField] bool m_FixBilinearFiltering = true;
    [HideInInspector] [SerializeField] int m_BilinearFilteringPassCount = 1;
    [HideInInspector] [SerializeField] float m_ScaleFactor = 1.0f;
    [HideInInspector] [SerializeField] AlriLixAtlasBuilder.ePackingAlgorithm m_PackAlgorithms = AlriLixAtlasBuilder.ePackingAlgorithm.BOTTOM_LEFT_RULE;
    [HideInInspector] [SerializeField] bool m_UsePVRTC_ExtraPadding = false;
    [HideInInspector] [SerializeField] int m_PVRTC_ExtraPadding = 9;
    [HideInInspector] [SerializeField] bool m_UseDicing = false;
    [HideInInspector] [SerializeField] bool m_NormalizeVertices = false;
    [HideInInspector] [SerializeField] int m_MaxVerticesCount = AlriLixAtlasBuilder.DEFAULT_MAX_VERTICES_COUNT;
    [HideInInspector] [SerializeField] bool m_DetectIdentical = false;
    [HideInInspector] [SerializeField] float m_ColorTolerance = 0.02f;
    [HideInInspector] [SerializeField] float m_AlphaTolerance = 0.05f;
    [HideInInspector] [SerializeField] bool m_CanCreateMultipleAtlases = true;
    [HideInInspector] [SerializeField] AlriLixAtlasBuilder.eTextureCompression m_AtlasCompression = AlriLixAtlasBuilder.eTextureCompression.UNCOMPRESSED;
    [HideInInspector] [SerializeField] bool m_AutoSyncFiles = true;
    [HideInInspector] [SerializeField] bool m_UseResolutionInName = true;

    /// <summary>
    /// True once the settings hold their values (set up new, or migrated from the builder's old fields).
    /// </summary>
    public bool IsInitialized
    {
        get { return m_IsInitialized; }
        set { m_IsInitialized = value; }
    }

    public AlriLixAtlasBuilder.eShaderType ShaderType
    {
        get { return m_ShaderType; }
        set { m_ShaderType = value; }
    }

    public Shader CustomShader
    {
        get { return m_CustomShader; }
        set { m_CustomShader = value; }
    }

    public bool FixBilinearFiltering
    {
        get { return m_FixBilinearFiltering; }
        set { m_FixBilinearFiltering = value; }
    }

    public int BilinearFilteringPassCount
    {
        get { return m_BilinearFilteringPassCount; }
        set { m_BilinearFilteringPassCount = value; }
    }

    public float ScaleFactor
    {
        get { return m_ScaleFactor; }
        set { m_ScaleFactor = value; }
    }

    public AlriLixAtlasBuilder.ePackingAlgorithm PackAlgorithms
    {
        get { return m_PackAlgorithms; }
        set { m_PackAlgorithms = value; }
    }

    public bool UsePVRTC_ExtraPadding
    {
        get { return m_UsePVRTC_ExtraPadding; }
        set { m_UsePVRTC_ExtraPadding = value; }
    }

    public int PVRTC_ExtraPadding
    {
        get { return m_PVRTC_ExtraPadding; }
        set { m_PVRTC_ExtraPadding = value; }
    }

    public bool UseDicing
    {
        get { return m_UseDicing; }
        set { m_UseDicing = value; }
    }

    public bool NormalizeVertices
    {
        get { return m_NormalizeVertices; }
        set { m_NormalizeVertices = value; }
    }

    public int MaxVerticesCount
    {
        get { return m_MaxVerticesCount; }
        set { m_MaxVerticesCount = value; }
    }

    public bool DetectIdentical
    {
        get { return m_DetectIdentical; }
        set { m_DetectIdentical = value; }
    }

    public float ColorTolerance
    {
        get { return m_ColorTolerance; }
        set { m_ColorTolerance = value; }
    }

    public float AlphaTolerance
    {
        get { return m_AlphaTolerance; }
        set { m_AlphaTolerance = value; }
    }

    public bool CanCreateMultipleAtlases
    {
        get { return m_CanCreateMultipleAtlases; }
        set { m_CanCreateMultipleAtlases = value; }
    }

    public AlriLixAtlasBuilder.eTextureCompression AtlasCompression
    {
        get { return m_AtlasCompression; }
        set { m_AtlasCompression = value; }
    }

    public bool AutoSyncFiles
    {
        get { return m_AutoSyncFiles; }
        set { m_AutoSyncFiles = value; }
    }

    public bool UseResolutionInName
    {
        get { return m_UseResolutionInName; }
        set { m_UseResolutionInName = value; }
    }
}

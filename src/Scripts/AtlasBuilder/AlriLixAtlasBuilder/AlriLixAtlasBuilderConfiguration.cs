using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for resolution entries. The == and != operators compare by Scale, and sorting puts larger
/// scales first.
/// </summary>
[Serializable]
/// <summary>
/// Abstact Asset Resolution class that handles all the raw data used to define an Asset Resolution in settings.
/// </summary>
public abstract class AssetResolution : IComparable
{
    public const int DEFAULT_TEXTURE_MAXIMUM_SIZE = 1024;
    public const int DEFAULT_DICING_SIZE          = 64;

    /// <summary>
    /// These fields are hidden in the inspector and meant to be edited through the properties
    /// below, which validate some values.
    /// </summary>
    [HideInInspector] [SerializeField] protected float m_Scale        = 1.0f;
    [HideInInspector] [SerializeField] protected int   m_MaxAtlasSize = DEFAULT_TEXTURE_MAXIMUM_SIZE;
    [HideInInspector] [SerializeField] protected int   m_DicingSize   = DEFAULT_DICING_SIZE;
    [HideInInspector] [SerializeField] protected bool  m_IsEnabled    = true;
    
    /// <summary>
    /// Return the scale of the resolution.
    /// </summary>
    public float Scale
    {
        get { return m_Scale; }
        // Zero or negative values are ignored silently, and the previous scale is kept.
        set { if (value > 0) m_Scale = value; }
    }       

    /// <summary>
    /// Return the max texture size applied for this resolution.
    /// </summary>
    public int MaxAtlasSize
    {
        get { return m_MaxAtlasSize; }
        // Not validated, unlike Scale and DicingSize.
        set { m_MaxAtlasSize = value; }
    }

    /// <summary>
    /// Return the texture dicing size.
    /// </summary>
    public int DicingSize
    {
        get { return m_DicingSize; }
        // Values of 0 or 1 are ignored. Only sizes of 2 or more are stored.
        set { if (value > 1) m_DicingSize = value; }
    }

    /// <summary>
    /// Return true if was enabled in the configuration.
    /// </summary>
    public bool IsEnabled
    {
        get { return m_IsEnabled;  }
        set { m_IsEnabled = value; }
    }

    /// <summary>
    /// Return a String object that typically describes the scale value.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // A scale of 2 gives "@2x" and 0.5 gives "@0.5x". The number uses the current culture's
        // float formatting.
        return "@" + m_Scale + "x";
    }   
    
    /// <summary>
    /// Compares the current instance with another object of the same type and returns an 
    /// integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object
    /// See IComparable for more details.
    /// </summary>
    /// <param name="other">An object to compare with this instance.</param>
    /// <returns></returns>
    public int CompareTo(object other)
    {
		// Negated so the sort is descending: 2, then 1, then 0.5. other must be a non-null
		// AssetResolution.
		return -m_Scale.CompareTo((other as AssetResolution).Scale);
    }
    
    /// <summary>
    /// Check if 2 AssetResolution are considered as equal based on their "Scale" values.
    /// </summary>
    /// <param name="a">AssetResolution to compare.</param>
    /// <param name="b">AssetResolution to compare.</param>
    /// <returns>true - if the operands are equal.</returns>
    public static bool operator ==(AssetResolution a, AssetResolution b)
    {
        // If both are null, or both are same instance, return true.
        if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
        {
            return true;
        }
    
        // If one is null, but not both, return false.
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
        {
            return false;
        }
        
        // Now we can compare their scale for real.
		return a.Scale == b.Scale;
    }
        
    /// <summary>
    /// Check if 2 AssetResolution are considered as not equal based on their "Scale" values.
    /// </summary>
    /// <param name="a">AssetResolution to compare.</param>
    /// <param name="b">AssetResolution to compare.</param>
    /// <returns>true - if the operands are not equal.</returns>
    public static bool operator !=(AssetResolution a, AssetResolution b)
    {
        return !(a == b);
    }    
    
        /// <summary>
    /// Check if the specified AssetResolution is equal to the current AssetResolution.
    /// </summary>
    /// <param name="obj">The object to compare with the current AssetResolution.</param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
        // Equals and GetHashCode keep reference identity. Only the operators compare by Scale, so
        // two separate instances with scale 2 are == but not Equals.
        return base.Equals(obj);
    }
    
    /// <summary>
    /// Serves as a hash function for an AssetResolution type.
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
};

/// <summary>
/// AtlasBuilder resolution atlas that encapsulate the final atlas dimensions and waste.
/// </summary>
[Serializable]
public class AtlasBuilderResolutionAtlas
{
    [HideInInspector] [SerializeField] float m_Wastage;
    [HideInInspector] [SerializeField] int   m_Width;
    [HideInInspector] [SerializeField] int   m_Height;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="wastage">Total space left after have been packed.</param>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    public AtlasBuilderResolutionAtlas(float wastage, int width, int height)
    {
        // Values are stored as given. wastage is read back as a percentage.
        m_Wastage = wastage;
        m_Width   = width;
        m_Height  = height;
    }

    /// <summary>
    /// Return wastage as a percentage.
    /// </summary>
    public float Wastage
    {
        get { return m_Wastage; }
    }

    /// <summary>
    /// Return width.
    /// </summary>
    public int Width
    {
        get { return m_Width; }
    }

    /// <summary>
    /// Return height.
    /// </summary>
    public int Height
    {
        get { return m_Height; }
    }

    /// <summary>
    /// Return a string object that describe this object.
    /// </summary>
    /// <returns>A string with width, height and wastage percentage as text.</returns>
    public override string ToString()
    {
        // Example: "1024 x 512, 12.35% of wastage". F2 rounds the wastage to two decimals.
        return m_Width + " x " + m_Height + ", " + m_Wastage.ToString("F2") + "% of wastage";
    }
}

/// <summary>
/// AtlasBuilder resolution, that encapsulate the raw data of 1 resolution (Atlases, Resuse, Textures, ...).
/// </summary>
[Serializable]
public class AtlasBuilderResolution : AssetResolution
{
    [HideInInspector] [SerializeField] float m_Reuse = 0;
    [HideInInspector] [SerializeField] List<AtlasBuilderResolutionAtlas> m_Atlases = new List<AtlasBuilderResolutionAtlas>();
    
    /// <summary>
    /// Private and without SerializeField, so Unity does not serialize it. The list is empty again
    /// after loading until it is refilled.
    /// </summary>
    List<string> m_Textures = new List<string>();

    /// <summary>
    /// Return a list of all the textures installed by this Resolution.
    /// </summary>
    public List<string> Textures
    {
        get { return m_Textures; }
    }
    
    /// <summary>
    /// Return all the atlases of this object.
    /// </summary>
    public List<AtlasBuilderResolutionAtlas> Atlases 
    {
        get { return m_Atlases; }
    }

    /// <summary>
    /// Reuse means, how many times this same texture had to be present, because of other atlases.
    /// </summary>
    public float Reuse
    {
        // NaN reads as 0 so displays and sums stay finite. The setter still stores NaN as given.
        get { return float.IsNaN(m_Reuse) ? 0 : m_Reuse; }
        set { m_Reuse = value; }
    }

    /// <summary>
    /// True if the UI is currently expanded.
    /// </summary>
    public bool IsFoldout { get; set; }
};

/// <summary>
/// Main component class that holds the sprite atlas build settings, resolutions and results.
/// </summary>
public class AlriLixAtlasBuilder : MonoBehaviour, ISerializationCallbackReceiver
{
    public enum ePackingAlgorithm { BEST_AREA_FIT = 1, BEST_LONG_SIDE_FIT = 2, BEST_SHORT_SIDE_FIT = 4, BOTTOM_LEFT_RULE = 8 } ;
    public enum eShaderType { PRE_MULTIPLIED_ALPHA, BLEND_ALPHA, CUSTOM };
    public enum eTextureCompression { UNCOMPRESSED, REDUCED_16BIT, COMPRESSED };    
    
    const int DEFAULT_PVRTC_EXTRA_PADDING    = 9;
    const int DEFAULT_TEXTURE_MAXIMUM_SIZE   = 1024;
    const float DEFAULT_COLOR_TOLERANCE      = 0.02f;
    const float DEFAULT_ALPHA_TOLERANCE      = 0.05f;
    public const int DEFAULT_MAX_VERTICES_COUNT = 2;

    /// <summary>
    /// The obsolete fields stay serialized so that older assets can be copied into m_Settings by
    /// CheckSettingsFormat.
    /// </summary>
    [Obsolete] [SerializeField, HideInInspector] protected Shader m_CustomShader;
	
    [Obsolete] [HideInInspector, SerializeField] protected bool m_UsePVRTC_ExtraPadding           = false;
    [Obsolete] [SerializeField, HideInInspector] protected bool m_UseDicing                       = false;	
    [Obsolete] [HideInInspector, SerializeField] protected bool m_NormalizeVertices               = false;
    [Obsolete] [HideInInspector, SerializeField] protected bool m_DetectIdentical;    
    [Obsolete] [SerializeField, HideInInspector] protected eTextureCompression m_AtlasCompression = eTextureCompression.UNCOMPRESSED;    
	
    [SerializeField, HideInInspector] protected int m_FinalAtlasWidth   = 0;
    [SerializeField, HideInInspector] protected int m_FinalAtlasHeight  = 0;
    [SerializeField, HideInInspector] protected float m_FinalAtlasWastage = 0;

    [HideInInspector, SerializeField] protected AlriLixAtlasData m_AtlasData;
    [HideInInspector, SerializeField] protected Material[] m_AtlasMaterials;
	[SerializeField, HideInInspector] protected Texture2D[] m_AtlasTextures;
    [HideInInspector, SerializeField] protected AlriLixAtlasBuilderTextureListContainer m_TextureInfoContainer = new AlriLixAtlasBuilderTextureListContainer();
    [HideInInspector, SerializeField] protected List<AtlasBuilderResolution> m_Resolutions = new List<AtlasBuilderResolution>();
    [Obsolete] [SerializeField, HideInInspector] protected eShaderType m_ShaderType         = eShaderType.BLEND_ALPHA;
    [Obsolete] [HideInInspector, SerializeField] protected bool m_FixBilinearFiltering      = true;
    [Obsolete] [SerializeField, HideInInspector] protected int m_BilinearFilteringPassCount = 1;
    [Obsolete] [SerializeField, HideInInspector] protected float m_ScaleFactor              = 1.0f;
    [Obsolete] [HideInInspector, SerializeField] protected ePackingAlgorithm m_PackAlgorithms = ePackingAlgorithm.BOTTOM_LEFT_RULE;
    [Obsolete] [SerializeField, HideInInspector] protected int m_PVRTC_ExtraPadding = DEFAULT_PVRTC_EXTRA_PADDING;
    
    [Obsolete] [SerializeField, HideInInspector] protected int m_MaxVerticesCount      = DEFAULT_MAX_VERTICES_COUNT;    
    [Obsolete] [HideInInspector , SerializeField] protected float m_ColorTolerance     = DEFAULT_COLOR_TOLERANCE;
    [Obsolete] [SerializeField , HideInInspector] protected float m_AlphaTolerance     = DEFAULT_ALPHA_TOLERANCE;
    [Obsolete] [SerializeField , HideInInspector] protected bool m_CanCreateMultipleAtlases = true;
    [Obsolete] [SerializeField , HideInInspector] protected bool m_AutoSyncFiles        = true;

    [Obsolete] [SerializeField , HideInInspector] protected bool m_UseResolutionInName  = true;
    
    /// <summary>
    /// A fresh settings object is not yet initialized, which triggers the one-time migration on the
    /// next serialization.
    /// </summary>
    [HideInInspector , SerializeField] protected AlriLixAtlasBuildSettings m_Settings     = new AlriLixAtlasBuildSettings();    

    /// <summary>
    /// This container define all the source textures being used to build atlases.
    /// </summary>
    public AlriLixAtlasBuilderTextureListContainer TextureInfoContainer
    {
        get { return m_TextureInfoContainer; } 
        set { m_TextureInfoContainer = value; }
    }
    
    /// <summary>
    /// Return all the resolutions present in this build.
    /// </summary>
    public List<AtlasBuilderResolution> Resolutions
    {
        get { return m_Resolutions; }
        set { m_Resolutions = value; }
    }

    /// <summary>
    /// All the settings parameters for a build.
    /// </summary>
    public AlriLixAtlasBuildSettings Settings
    {
        get { return m_Settings; }
        set { m_Settings = value; }
    }

    /// <summary>
    /// Final atlases width.
    /// </summary>
    public int FinalAtlasWidth
    {
        get { return m_FinalAtlasWidth; }
        set { m_FinalAtlasWidth = value; }
    }

    /// <summary>
    /// Final atlases height.
    /// </summary>
    public int FinalAtlasHeight
    {
        get { return m_FinalAtlasHeight; }
        set { m_FinalAtlasHeight = value; }
    }

    /// <summary>
    /// final atlases wastage.
    /// </summary>
    public float FinalAtlasWastage
    {
        get { return m_FinalAtlasWastage; }
        set { m_FinalAtlasWastage = value; }
    }

    /// <summary>
    /// Number of atlases for the last build.
    /// </summary>
    public int NumberOfAtlases
    {
        // Returns 0 when no atlas textures have been built.
        get { return m_AtlasTextures == null ? 0 : m_AtlasTextures.Length; }
    }

    /// <summary>
    /// Data class used to perform the sprite swapping at runtime.
    /// </summary>
    public AlriLixAtlasData AtlasData
    {
        get { return m_AtlasData; }
        set { m_AtlasData = value; }
    }

    /// <summary>
    /// Initialization that unlock the format.
    /// </summary>
    public void Initialize()
    {
        // Guarantees at least one resolution entry. Marking the settings initialized stops
        // CheckSettingsFormat from overwriting them with the obsolete values.
        if (Resolutions.Count == 0)
            Resolutions.Add(new AtlasBuilderResolution());

        m_Settings.IsInitialized = true;
    }

    /// <summary>
    /// Convert old setting into the new format.
    /// </summary>
    public void OnBeforeSerialize()
    {
        // Runs on every serialization, but the migration inside happens only once, gated by
        // IsInitialized.
        CheckSettingsFormat();    
    }

    /// <summary>
    /// Unused.
    /// </summary>
    public void OnAfterDeserialize()
    {
    }

    /// <summary>
    /// Handle the migration of data from the old structure to a new one.
    /// </summary>
    public void CheckSettingsFormat()
    {

        // Once the flag is set, the obsolete fields are never read again, and later edits to them
        // have no effect.
        if (!m_Settings.IsInitialized)
        {
            // migrate data for AlriLixAtlasBuilder
            Settings.ShaderType            = m_ShaderType;
            Settings.CustomShader          = m_CustomShader;
            Settings.FixBilinearFiltering  = m_FixBilinearFiltering;
            Settings.BilinearFilteringPassCount = m_BilinearFilteringPassCount;
            Settings.ScaleFactor           = m_ScaleFactor;
            Settings.PackAlgorithms        = m_PackAlgorithms;
            Settings.UsePVRTC_ExtraPadding = m_UsePVRTC_ExtraPadding;
            Settings.PVRTC_ExtraPadding    = m_PVRTC_ExtraPadding;
            Settings.UseDicing             = m_UseDicing;
            Settings.NormalizeVertices     = m_NormalizeVertices;
            Settings.MaxVerticesCount      = m_MaxVerticesCount;
            Settings.DetectIdentical       = m_DetectIdentical;
            Settings.ColorTolerance        = m_ColorTolerance;
            Settings.AlphaTolerance        = m_AlphaTolerance;
            Settings.CanCreateMultipleAtlases = m_CanCreateMultipleAtlases;
            Settings.AtlasCompression      = m_AtlasCompression;
            Settings.AutoSyncFiles         = m_AutoSyncFiles;
            Settings.UseResolutionInName   = m_UseResolutionInName;
        
            // Without this flag, every serialization would copy the obsolete values over the
            // current settings.
            Settings.IsInitialized         = true;
        }
    }
}

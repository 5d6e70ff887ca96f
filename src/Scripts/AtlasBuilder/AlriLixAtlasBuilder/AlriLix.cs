using UnityEngine;

/// <summary>
/// Sprite of an AlriLix atlas, drawn on the mesh of its object and tinted by its color.
/// The sprite is picked by name in the atlas data; switching the atlas keeps the sprite name.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class AlriLix : MonoBehaviour
{
    #region Unity Fields
    [SerializeField] protected AlriLixAtlasData m_AtlasData = null;
    [SerializeField] protected string m_CurrentSprite = null;
    [SerializeField] protected Color m_Color = Color.white;
    #endregion

    protected MeshRenderer m_MeshRenderer = null;
    protected Sprite m_Sprite = null;

    #region Properties
    /// <summary>
    /// Atlas the sprite is taken from. Setting it switches the atlas.
    /// </summary>
    public AlriLixAtlasData AtlasData
    {
        get { return m_AtlasData; }
        set { SwitchCollection(value); }
    }

    /// <summary>
    /// Name of the sprite shown. Setting it switches the sprite.
    /// </summary>
    public string CurrentSprite
    {
        get { return m_CurrentSprite; }
        set { SwitchSprite(value); }
    }

    public Color color
    {
        get { return m_Color; }
        set { m_Color = value; }
    }

    public float Alpha
    {
        get { return m_Color.a; }
        set { m_Color.a = value; }
    }

    public MeshRenderer MeshRenderer
    {
        get
        {
            if (m_MeshRenderer == null)
            {
                m_MeshRenderer = GetComponent<MeshRenderer>();
            }
            return m_MeshRenderer;
        }
    }
    #endregion

    #region MonoBehaviour Functions
    protected virtual void Awake()
    {
        // Show the atlas and sprite the object was saved with.
        if (m_AtlasData != null)
        {
            SwitchCollection(m_AtlasData);
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Show the sprite of the given name from the current atlas.
    /// </summary>
    public void SwitchSprite(string spriteName)
    {
        m_CurrentSprite = spriteName;
        UpdateSprite();
    }

    /// <summary>
    /// Draw from another atlas, keeping the current sprite name.
    /// </summary>
    public void SwitchCollection(AlriLixAtlasData atlasData)
    {
        m_AtlasData = atlasData;
        MeshRenderer.sharedMaterial = m_AtlasData.Material;
        UpdateSprite();
    }

    /// <summary>
    /// Draw the sprite of the given name from another atlas.
    /// </summary>
    public void SwitchCollectionAndSprite(AlriLixAtlasData atlasData, string spriteName)
    {
        m_CurrentSprite = spriteName;
        SwitchCollection(atlasData);
    }
    #endregion

    #region Protected Methods
    protected void UpdateSprite()
    {
        m_Sprite = m_AtlasData != null && !string.IsNullOrEmpty(m_CurrentSprite) ? m_AtlasData.GetSprite(m_CurrentSprite) : null;
    }
    #endregion
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime data of an atlas built by the AlriLixAtlasBuilder: the material the atlas is drawn with, and its sprites by name.
/// </summary>
public class AlriLixAtlasData : ScriptableObject
{
    #region Constants
    protected const int BLANK_SPRITE_SIZE = 2;
    #endregion

    #region Unity Fields
    [SerializeField] protected Material m_Material = null;
    #endregion

    protected Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();

    #region Properties
    /// <summary>
    /// Material the sprites of this atlas are drawn with.
    /// </summary>
    public Material Material
    {
        get { return m_Material; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Return the sprite of the given name.
    /// No packed art ships with the atlases here: a sprite is a blank one named after what was asked for.
    /// </summary>
    /// <param name="spriteName">Name of the sprite.</param>
    public Sprite GetSprite(string spriteName)
    {
        Sprite sprite;
        if (!m_Sprites.TryGetValue(spriteName, out sprite))
        {
            Texture2D texture = new Texture2D(BLANK_SPRITE_SIZE, BLANK_SPRITE_SIZE);
            sprite = Sprite.Create(texture, new Rect(0f, 0f, BLANK_SPRITE_SIZE, BLANK_SPRITE_SIZE), new Vector2(0.5f, 0.5f));
            sprite.name = spriteName;
            m_Sprites[spriteName] = sprite;
        }
        return sprite;
    }
    #endregion
}

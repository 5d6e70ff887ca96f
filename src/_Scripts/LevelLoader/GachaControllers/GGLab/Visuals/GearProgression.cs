using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls the visual cog progression (how many cog pieces are visible in the wheel).
/// </summary>
public class GearProgression : MonoBehaviour
{
    public const int MAX_COG_PIECES = 6;

    private const string RAMP_TEXTURE_PROPERTY = "_RampTexture";

    [SerializeField]
    private Renderer m_CogWheelBackground = null;

    [SerializeField]
    private Transform m_CogWheelContainer = null;

    [SerializeField]
    private Transform m_CogPiecesContainer = null;

    [SerializeField]
    private List<Renderer> m_CogPieceRenderer = new List<Renderer>();

    private List<Material> m_CachedMaterials = new List<Material>();

    public Transform CogWheelContainer
    {
        get
        {
            return m_CogWheelContainer;
        }
    }

    public Transform CogPiecesContainer
    {
        get
        {
            return m_CogPiecesContainer;
        }
    }

    public Renderer CogWheelBackground
    {
        get
        {
            return m_CogWheelBackground;
        }
    }

    private void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// Sets up the visual cog progression on the wheel.
    /// </summary>
    /// <param name="currentCogProgression">The player's currently equipped cog progression based on stat amount</param>
    public void Initialize(int currentCogProgression, Texture rampTexture)
    {
        // Six pieces gives 60° between them, so piece i is turned i × 60° about its local Y axis.
        float cogPieceRotationOffset = 360f / MAX_COG_PIECES;

        for (int i = 0; i < m_CogPieceRenderer.Count; i++)
        {
            Renderer cogPiece = m_CogPieceRenderer[i];
            // Each renderer receives its own clone. SetOverrideColor and CleanUp act only on these
            // clones, and never on the shared original.
            Material cacheMaterial = new Material(cogPiece.sharedMaterial); //We need to clone material or once we change the overrideColor the transition of the animation will be weird
            cogPiece.sharedMaterial = cacheMaterial;
            m_CachedMaterials.Add(cacheMaterial);
            if (rampTexture != null)
            {
                cacheMaterial.SetTexture(RAMP_TEXTURE_PROPERTY, rampTexture);
            }
            
            cogPiece.transform.Rotate(new Vector3(0f, i * cogPieceRotationOffset, 0f), Space.Self);
            // Only pieces below the current progression are shown; for example, a progression of 3
            // shows pieces 0–2.
            cogPiece.gameObject.SetActive(i < currentCogProgression);
        }
    }

    /// <summary>
    /// Returns the corresponding cog piece based on the index passed in.
    /// If the index exceeds the number of cogs on the wheel, it will return
    /// the last cog piece.
    /// </summary>
    /// <param name="index"></param>
    public Renderer GetCogPiece(int index)
    {
        // Negative indices return the first piece.
        index = Mathf.Clamp(index, 0, m_CogPieceRenderer.Count - 1);
        return m_CogPieceRenderer[index];
    }

    public void SetCogPiecesEnabled(bool enabled)
    {
        for (int i = 0; i < m_CogPieceRenderer.Count; i++)
        {
            m_CogPieceRenderer[i].gameObject.SetActive( enabled );
        }
    }

    public virtual void SetOverrideColor(Color color, float overrideValue)
    {
        // Only materials cloned by Initialize are changed, so calling this before Initialize has
        // no effect.
        for (int i = 0; i < m_CachedMaterials.Count; i++)
        {
            if (m_CachedMaterials[i] != null)
            {
                m_CachedMaterials[i].SetColor("_ColorOverride", color);
                m_CachedMaterials[i].SetFloat("_ColorOverrideAlpha", overrideValue);
            }
        }
    }

    /// <summary>
    /// Clears out the stored materials and destroys the instances of the clones.
    /// Should be called whenever the meter is destroyed before switching overrideColors.
    /// Else you'll be left with a bunch of instanced materials left in memory.
    /// </summary>
    protected void CleanUp()
    {
        // Each clone made in Initialize is destroyed here, and the list is emptied, so
        // SetOverrideColor no longer reaches them.
        if (m_CachedMaterials != null)
        {
            for (int i = 0; i < m_CachedMaterials.Count; i++)
            {
                Material mat = m_CachedMaterials[i];
                if (mat != null)
                {
                    Destroy(mat);
                    mat = null;
                }
            }
            m_CachedMaterials.Clear();
        }
    }
}

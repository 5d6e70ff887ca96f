using UnityEngine;
using static GameEnums;
using System.Collections.Generic;

/// <summary>
/// Base class for scroller cards. Subclasses put the materials they want tinted into
/// m_OverrideMaterials, and SetOverrideColor reaches only those.
/// </summary>
public class GGTScrollerElement : Observer
{
    protected bool m_IsCardHighlighted = false;
    protected List<Material> m_OverrideMaterials = new List<Material>();

    /// <summary>
    /// Get sets whether the card is highlighted.
    /// </summary>
    public bool IsCardHighlighted
    {
        get
        {
            return m_IsCardHighlighted;
        }
        set
        {
            // The callback fires only on an actual change, so assigning the same value again does
            // nothing.
            if (m_IsCardHighlighted != value)
            {
                m_IsCardHighlighted = value;
                OnCardHighlightChanged();
            }
        }
    }

    /// <summary>
    /// Sets a color for all materials that contain a property named _ColorOverride and _ColorOverrideAlpha
    /// </summary>
    public virtual void SetOverrideColor(Color color, float overrideValue)
    {
        // Null entries are skipped, so the list may hold materials that have since been cleared.
        for (int i = 0; i < m_OverrideMaterials.Count; ++i)
        {
            if (m_OverrideMaterials[i] != null)
            {

                m_OverrideMaterials[i].SetColor("_ColorOverride", color);
                m_OverrideMaterials[i].SetFloat("_ColorOverrideAlpha", overrideValue);

            }
        }
    }

    /// <summary>
    /// This only drops the references. The owner must still destroy any materials it created.
    /// </summary>
    public void CleanUp()
    {
        m_OverrideMaterials.Clear();
    }

    protected virtual void OnCardHighlightChanged()
    {
        //can be overriden if anything needs to happen everytime the Card is highlighted or not
    }
}

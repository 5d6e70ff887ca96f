using UnityEngine;

/// <summary>
/// TextMesh text kept inside its bounds: a text too large for them is drawn at a smaller character size, down to m_CharacterSizeMin.
/// The bounds are given in the local units of the object, so they scale with it.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class BoundedText : MonoBehaviour
{
    #region Unity Fields
    [SerializeField] protected float m_MaxWidth = 1f;
    [SerializeField] protected float m_MaxHeight = 1f;

    public float m_CharacterSizeMin = 0.01f;
    #endregion

    protected TextMesh m_TextMesh = null;
    protected Renderer m_Renderer = null;

    // The character size of a text that fits, and the size last given to fit the text.
    protected float m_CharacterSize = 0f;
    protected float m_FittedCharacterSize = 0f;

    #region Properties
    /// <summary>
    /// The text shown.
    /// </summary>
    public string CurrentText
    {
        get
        {
            Initialize();
            return m_TextMesh.text;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Show a text, shrunk if needed to fit the bounds.
    /// </summary>
    public void UpdateText(string text)
    {
        Initialize();
        m_TextMesh.text = text;
        FitText();
    }

    /// <summary>
    /// Set the color of the text; keepAlpha keeps its current transparency.
    /// </summary>
    public void SetTextColor(Color color, bool keepAlpha = false)
    {
        Initialize();
        if (keepAlpha)
        {
            color.a = m_TextMesh.color.a;
        }
        m_TextMesh.color = color;
    }

    /// <summary>
    /// Fit the current text again (after its scale or character size changed).
    /// </summary>
    public void ForceRefresh()
    {
        Initialize();
        FitText();
    }
    #endregion

    #region Protected Methods
    protected void Initialize()
    {
        if (m_TextMesh == null)
        {
            m_TextMesh = GetComponent<TextMesh>();
            m_Renderer = GetComponent<Renderer>();
            m_CharacterSize = m_TextMesh.characterSize;
            m_FittedCharacterSize = m_CharacterSize;
        }
    }

    protected void FitText()
    {
        // A character size set from outside (e.g. by LocalizedFontText) is the new size of a text that fits.
        if (m_TextMesh.characterSize != m_FittedCharacterSize)
        {
            m_CharacterSize = m_TextMesh.characterSize;
        }

        m_TextMesh.characterSize = m_CharacterSize;

        Vector3 textSize = m_Renderer.bounds.size;
        Vector3 scale = transform.lossyScale;
        float maxWidth = m_MaxWidth * Mathf.Abs(scale.x);
        float maxHeight = m_MaxHeight * Mathf.Abs(scale.y);

        float ratio = 1f;
        if (textSize.x > maxWidth)
        {
            ratio = Mathf.Min(ratio, maxWidth / textSize.x);
        }
        if (textSize.y > maxHeight)
        {
            ratio = Mathf.Min(ratio, maxHeight / textSize.y);
        }

        m_TextMesh.characterSize = Mathf.Max(m_CharacterSizeMin, m_CharacterSize * ratio);
        m_FittedCharacterSize = m_TextMesh.characterSize;
    }
    #endregion
}

using UnityEngine;

/// <summary>
/// Shows the localized string of its key on the TextMesh of its object, through its BoundedText when it has one.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizedText : MonoBehaviour
{
    public string m_LocalizedKey = null;

    protected TextMesh m_TextMesh = null;
    protected BoundedText m_BoundedText = null;

    protected virtual void Awake()
    {
        RefreshText();
    }

    /// <summary>
    /// Show the string of another key.
    /// </summary>
    public void SetKey(string key)
    {
        m_LocalizedKey = key;
        RefreshText();
    }

    /// <summary>
    /// Show the string of the current key again (after the key or the language changed).
    /// </summary>
    public void RefreshText()
    {
        if (m_TextMesh == null)
        {
            m_TextMesh = GetComponent<TextMesh>();
            m_BoundedText = GetComponent<BoundedText>();
        }

        string text = LocalizationManager.Instance.GetLocalizedString(m_LocalizedKey);
        if (m_BoundedText != null)
        {
            m_BoundedText.UpdateText(text);
        }
        else
        {
            m_TextMesh.text = text;
        }
    }
}

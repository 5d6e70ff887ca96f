using UnityEngine;

/// <summary>
/// Wrapper class for updating the trial tag sprite and text on the car lab screen
/// </summary>
public class TrialTag : MonoBehaviour
{
    [SerializeField]
    protected AlriLix m_TrialSprite = null;

    [SerializeField]
    protected Renderer m_TrialTextRenderer = null;

    /// <summary>
    /// Read-only access to the Inspector-assigned references; this class never reassigns either
    /// field, so they stay as serialized.
    /// </summary>
    public AlriLix TrialSprite
    {
        get
        {
            return m_TrialSprite;
        }
    }

    public Renderer TrialTextRenderer
    {
        get
        {
            return m_TrialTextRenderer;
        }
    }
}

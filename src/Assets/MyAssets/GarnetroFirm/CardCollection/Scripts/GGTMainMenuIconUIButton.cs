/*
 * Moves the button's label up while the button shows its pressed sprite. Awake records the label's
 * resting position, and SwitchSprite offsets the label from that position before the base class
 * swaps the sprite.
 */
using TelraTia.BelnoTra;
using UnityEngine;

/// <summary>
/// Adjusts localized text to go with button press state.
/// </summary> 
public class GGTMainMenuIconUIButton : UIButton
{
    private const float LOCALIZED_TEXT_Y_ADJUSTMENT = 17.0f;

    [SerializeField]
    private Transform m_LocalizedText = null;

    private Vector3 m_LocalizedTextOriginalPosition;


    #region Public Methods
    public override void SwitchSprite(string name)
    {
        if (name == m_ButtonDownSpriteName)
        {
            // When the pressed sprite is shown, the label sits 17 units above its resting
            // position, so a resting y of 0 becomes 17. Sprite names other than the up and down
            // names leave the label where it is.
            m_LocalizedText.localPosition = m_LocalizedTextOriginalPosition + new Vector3(0, LOCALIZED_TEXT_Y_ADJUSTMENT, 0);
        }
        else if (name == m_ButtonUpSpriteName)
        {
            m_LocalizedText.localPosition = m_LocalizedTextOriginalPosition;
        }

        base.SwitchSprite(name);
    }

    #endregion

    #region Private Methods
    protected override void Awake()
    {
        base.Awake();

        m_LocalizedTextOriginalPosition = m_LocalizedText.localPosition;
    }
    #endregion
}

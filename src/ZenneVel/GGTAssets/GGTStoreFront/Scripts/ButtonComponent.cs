using UnityEngine;

/// <summary>
/// Base of the touch buttons: the states a button reports to its observers.
/// </summary>
public class ButtonComponent : MonoBehaviour
{
    public enum ButtonState
    {
        ButtonDown
    }
}

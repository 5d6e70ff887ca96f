/// <summary>
/// Native popup callbacks for cancel and other buttons, index passed as string.
/// </summary>
public interface INativePopupListener
{
	void OnNativePopupCancel(string buttonIndex);
	void OnNativePopupOtherButton(string buttonIndex);
}

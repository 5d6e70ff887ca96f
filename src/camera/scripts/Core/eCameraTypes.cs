/// <summary>
/// The cameras a canvas can be attached to.
/// </summary>
public enum eCameraTypes
{
	MAIN,
	GUI
}

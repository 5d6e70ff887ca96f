/// <summary>
/// Callback type with no parameters and no return value, run as a button response.
/// </summary>
public delegate void UIButtonResponse();

/// <summary>
/// Three placements along the bottom edge, left, center and right, for a custom popup.
/// </summary>
public enum eCustomPopupAlignment
{
    BOTTOM_LEFT,
    BOTTOM_CENTER,
    BOTTOM_RIGHT
}

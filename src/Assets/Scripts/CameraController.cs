/// <summary>
/// Which cameras are available: none, front, back, both, or one whose location is unspecified.
/// </summary>
public enum eCameraAvailability
{
    NONE,
    FRONT,
    BACK,
    BOTH,
    UNSPECIFIED_LOCATION
}

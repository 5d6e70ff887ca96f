/// <summary>
/// Fixed integer codes for ad orientation and for gender, where a gender of None is -1.
/// </summary>
public enum VungleAdOrientation
{
    AutoRotate = 0,
    MatchVideo = 1
}

public enum VungleGender
{
    None = -1,
    Male = 0,
    Female = 1
}

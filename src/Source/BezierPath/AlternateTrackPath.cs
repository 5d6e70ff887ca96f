using System;

[Serializable]
public class AlternateTrackPath
{
    // Members
    public string m_PathName;
    public TrackPath m_Path;
}

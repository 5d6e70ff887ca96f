using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the race cameras whose views get the track's reflections.
/// </summary>
public class ReflectionService : GGTGameService
{
    private List<Camera> m_Cameras = new List<Camera>();

    public void RegisterCamera(Camera camera)
    {
        if (camera != null && !m_Cameras.Contains(camera))
        {
            m_Cameras.Add(camera);
        }
    }

    public override void CleanUp()
    {
        base.CleanUp();
        m_Cameras.Clear();
    }
}

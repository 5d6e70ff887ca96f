/*
 * Describes one race lane as an ordered chain of track paths plus the track events placed along
 * it. UpdateInfo walks the paths from the start path to fix the lap order and sum the lap
 * distance. SortEvents then uses that lap order to arrange events by path index and by position on
 * the path. Reset, Load and Initialize forward to each event that is a TrackAttachedEvent, and the
 * start event component is found by searching the sorted events.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using System.Linq;

[Serializable]
public class RaceLane : MonoBehaviour
{
    #region enums

    public enum eTrackSide
    {
        NONE,
        LEFT,
        RIGHT
    }

    #endregion

    #region protected fields and properties

    [SerializeField]
    protected bool m_IsReversed = false;
    public bool IsReversed { get { return m_IsReversed; } }

    [SerializeField]
    protected TrackPath m_StartTrackPath = null;
    [SerializeField]
    protected TrackPath m_SecondTrackPath = null;

    [ReadOnly]
    [SerializeField]
    protected List<TrackPath> m_AllTrackPaths = new List<TrackPath>();

    [Space(5)]
    [SerializeField]
    [ReadOnly]
    protected StartTrackAttachedEventComponent m_StartEventComponent;
    public StartTrackAttachedEventComponent StartEventComponent { get { return m_StartEventComponent; } }

    [SerializeField]
    [ReadOnly]
    protected List<TrackAttachedAnchor> m_AllTrackEvents = new List<TrackAttachedAnchor>();

    [ReadOnly]
    [SerializeField]
    protected float m_LapDistance = 0f;
    public float LapDistance { get { return m_LapDistance; } }

    protected eTrackSide m_TrackSide;

    #endregion

    #region public properties

    public List<TrackPath> AllTrackPaths { get { return m_AllTrackPaths; } }

    public List<TrackAttachedAnchor> AllTrackEvents { get { return m_AllTrackEvents; } }

    public eTrackSide TrackSide
    {
        get { return m_TrackSide; }
        set { m_TrackSide = value; }
    }

    #endregion

    #region public functions

    /// <summary>
    /// Recomputes the lap order and lap distance. With no start path, only the distance changes,
    /// dropping to 0. With only a start path, the lap is that path alone. With both paths, the lap
    /// is the chain built by GetAllTrackPathFromStartTrack; for example, paths of length 100, 50
    /// and 30 give a lap distance of 180.
    /// </summary>
    public void UpdateInfo()
    {
        m_LapDistance = 0f;

        if (m_StartTrackPath != null)
        {
            if (m_SecondTrackPath != null)
            {
                m_AllTrackPaths = GetAllTrackPathFromStartTrack();

                if (m_AllTrackPaths != null)
                {
                    for (int i = 0; i < m_AllTrackPaths.Count; ++i)
                    {
                        TrackPath path = m_AllTrackPaths[i];

                        m_LapDistance += path.Length;
                    }
                }
            }
            else
            {
                m_AllTrackPaths.Clear();

                m_AllTrackPaths.Add(m_StartTrackPath);

                m_LapDistance = m_StartTrackPath.Length;
            }
        }
    }

    public void ClearTrackEvents()
    {
        m_AllTrackEvents.Clear();
    }

    public void AddTrackEvent(TrackAttachedAnchor trackAttachedEvent)
    {
        // Duplicates are ignored, so an event added more than once appears in the list only once.
        if (!m_AllTrackEvents.Contains(trackAttachedEvent))
        {
            m_AllTrackEvents.Add(trackAttachedEvent);
        }
    }

    /// <summary>
    /// Events are ordered by the index of their path in the lap order, then by their ratio along
    /// that path. An event whose path is not in this lane gets index -1 and sorts first. This
    /// depends on AllTrackPaths being current, so UpdateInfo has to run before it.
    /// </summary>
    public void SortEvents()
    {
        m_AllTrackEvents = m_AllTrackEvents
                        .OrderBy(trackEvent => m_AllTrackPaths.IndexOf(trackEvent.TrackPath))
                        .ThenBy(trackEvent => trackEvent.RatioOnPath)
                        .ToList();
    }

    public void UpdateStartTrackEvent()
    {
        m_StartEventComponent = GetTrackAttachedEventComponent<StartTrackAttachedEventComponent>();
    }

    /// <summary>
    /// Returns the first match in list order, so after SortEvents it is the match nearest the lap
    /// start. Anchors that are not a TrackAttachedEvent are skipped, and null means no event
    /// carries a T.
    /// </summary>
    public T GetTrackAttachedEventComponent<T>() where T : TrackAttachedEventComponent
    {
        for (int i = 0; i < m_AllTrackEvents.Count; ++i)
        {
            TrackAttachedEvent attachedEvent = m_AllTrackEvents[i] as TrackAttachedEvent;

            if (attachedEvent != null)
            {
                T comp = attachedEvent.GetTrackAttachedEventComponent<T>();

                if (comp != null)
                {
                    return comp;
                }
            }
        }

        return null;
    }

    public void Reset()
    {
        for (int i = 0; i < m_AllTrackEvents.Count; ++i)
        {
            TrackAttachedEvent attachedEvent = m_AllTrackEvents[i] as TrackAttachedEvent;

            if (attachedEvent != null)
            {
                attachedEvent.Reset();
            }
        }
    }

    public void Load()
    {
        for (int i = 0; i < m_AllTrackEvents.Count; ++i)
        {
            TrackAttachedEvent attachedEvent = m_AllTrackEvents[i] as TrackAttachedEvent;

            if (attachedEvent != null)
            {
                attachedEvent.Load();
            }
        }
    }

    public void Initialize()
    {
        for (int i = 0; i < m_AllTrackEvents.Count; ++i)
        {
            TrackAttachedEvent attachedEvent = m_AllTrackEvents[i] as TrackAttachedEvent;

            if (attachedEvent != null)
            {
                attachedEvent.Init();
            }
        }
    }

    #endregion

    #region protected functions

    /// <summary>
    /// Builds the lap order from the start path and the second path, then repeatedly adds the first
    /// connecting path of the previous one that is not yet listed. The walk ends when every
    /// connection of the last path is already listed, for example when it leads back to the start,
    /// or when the lookup by id returns null.
    /// </summary>
    protected List<TrackPath> GetAllTrackPathFromStartTrack()
    {
        List<TrackPath> allPaths = new List<TrackPath>();

        if (m_StartTrackPath != null)
        {
            allPaths.Add(m_StartTrackPath);
        }

        if (m_SecondTrackPath != null)
        {
            allPaths.Add(m_SecondTrackPath);
        }

        TrackPath prevPath = m_SecondTrackPath;
        TrackPath path = GetTrackPathUncontainedInList(prevPath, allPaths);

        while (prevPath != null &&
               path != null)
        {
            allPaths.Add(path);

            prevPath = path;
            path = GetTrackPathUncontainedInList(prevPath, allPaths);
        }

        return allPaths;
    }

    /// <summary>
    /// Compares each connection id with the m_Id of every listed path and resolves the first
    /// unlisted id through TrackController. UpdateInfo only reaches this with a non-null path.
    /// </summary>
    protected TrackPath GetTrackPathUncontainedInList(TrackPath trackPath, List<TrackPath> list)
    {
        for(int i = 0; i < trackPath.m_ConnectingPaths.Count; ++i)
        {
            bool found = false;

            for(int j = 0; j < list.Count; ++j)
            {
                if (trackPath.m_ConnectingPaths[i] == list[j].m_Id)
                {
                    found = true;
                }
            }

            if(!found)
            {
                return TrackController.Instance.GetTrackPath(trackPath.m_ConnectingPaths[i]);
            }
        }

        return null;
    }
    #endregion
}

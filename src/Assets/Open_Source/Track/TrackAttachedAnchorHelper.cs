/*
 * Binds a keyboard shortcut to two functions: one turns a GUI Event into an anchor snap target,
 * and the other applies that target to an anchor. On key down of the shortcut,
 * ProcessHelperFunction runs the event function and marks the helper in use. On key up,
 * CheckFunctionRelease clears the output and the flag. ApplyFunction hands the anchor, the stored
 * output and the in-use flag to the applied function.
 */
using System;
using UnityEngine;

public class TrackAttachedAnchorHelper {
    protected KeyCode m_ShortcutKeyCode;
    protected bool m_IsBeingUsed;
    protected TrackAttachedAnchor.TrackAttachedAnchorPosition m_Output;
    protected string m_FunctionName = string.Empty;
    protected Func<Event, TrackAttachedAnchor.TrackAttachedAnchorPosition> m_EventFunction;
    protected Action<TrackAttachedAnchor, TrackAttachedAnchor.TrackAttachedAnchorPosition, bool> m_AppliedFunction;

    public TrackAttachedAnchorHelper(KeyCode shortcutKeyCode, Func<Event, TrackAttachedAnchor.TrackAttachedAnchorPosition> eventFunction, Action<TrackAttachedAnchor, TrackAttachedAnchor.TrackAttachedAnchorPosition, bool> appliedFunction, string functionName) {
        m_ShortcutKeyCode = shortcutKeyCode;
        m_EventFunction = eventFunction;
        m_FunctionName = functionName;
        m_AppliedFunction = appliedFunction;
    }

    public string FunctionName {
        get {
            return m_FunctionName;
        }
    }

    public KeyCode ShortcutKeyCode {
        get {
            return m_ShortcutKeyCode;
        }
    }

    public bool IsBeingUsed {
        get {
            return m_IsBeingUsed;
        }
    }

    public TrackAttachedAnchor.TrackAttachedAnchorPosition Output {
        get {
            return m_Output;
        }
    }

    public void ProcessHelperFunction(Event currentEvent) {
        // The event function runs again on every KeyDown of this key, so the output is recomputed
        // each time rather than kept from the first press.
        if (currentEvent.type == EventType.KeyDown && currentEvent.keyCode == m_ShortcutKeyCode) {
            if (m_EventFunction != null) {
                m_Output = m_EventFunction(currentEvent);
                m_IsBeingUsed = true;
            } else {
                m_Output = null;
                m_IsBeingUsed = false;
            }
        }
    }

    public void ApplyFunction(TrackAttachedAnchor anchor) {
        // Also runs when the helper is idle, and then passes a null output and false.
        if (m_AppliedFunction != null && anchor != null) {
            m_AppliedFunction(anchor, m_Output, m_IsBeingUsed);
        }
    }

    public void CheckFunctionRelease(Event currentEvent) {
        if (currentEvent.type == EventType.KeyUp && currentEvent.keyCode == m_ShortcutKeyCode) {
            m_Output = null;
            m_IsBeingUsed = false;
        }
    }
}

// The start: plays the Unity player's part. It builds scene 0, runs frames and reads commands from
// standard input, one a line (see README.md). Without input it runs the boot and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
    const int BootFrames = 30;

    public static int Main(string[] args)
    {
        EngineHost.Reset(Path.Combine(AppContext.BaseDirectory, "data"));
        EngineHost.Boot("Boot", BootScene.Build);
        EngineHost.Frames(BootFrames);

        bool anyCommand = false;
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            anyCommand = true;
            if (!Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))) break;
        }
        if (!anyCommand && !EngineHost.QuitRequested) Console.Write(Show());
        EngineHost.Shutdown();
        return 0;
    }

    static bool Run(string[] words)
    {
        try
        {
            switch (words[0])
            {
                case "frames": EngineHost.Frames(int.Parse(words[1])); break;
                case "wait": EngineHost.Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "tap": Drag(words[1], 0f, 0f); break;
                case "drag": Drag(words[1], float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)); break;
                case "key": Key(words[1]); break;
                case "focus": EngineHost.SendFocus(bool.Parse(words[1])); EngineHost.Frame(); break;
                case "show": Console.Write(Show()); break;
                case "quit": return false;
                default: Console.WriteLine("? unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine("? " + e.Message);
        }
        return true;
    }

    // A finger put down where the object's collider is on screen, moved by (dx, dy) pixels, then lifted.
    static void Drag(string path, float dx, float dy)
    {
        var go = EngineHost.FindByPath(path);
        Vector2? point = go != null ? ScreenPointOf(go) : null;
        if (point == null)
        {
            Console.WriteLine("? nothing to touch at " + path);
            return;
        }
        Vector2 start = point.Value, delta = new Vector2(dx, dy);
        int steps = delta == Vector2.zero ? 0 : 5;
        Input.AddTouch(0, start, TouchPhase.Began, Vector2.zero);
        EngineHost.Frame();
        for (int i = 1; i <= steps; i++)
        {
            Input.AddTouch(0, start + delta * ((float)i / steps), TouchPhase.Moved, delta / steps);
            EngineHost.Frame();
        }
        Input.AddTouch(0, start + delta, TouchPhase.Ended, Vector2.zero);
        EngineHost.Frame();
    }

    static Vector2? ScreenPointOf(GameObject go)
    {
        Bounds? bounds = null;
        var collider = go.GetComponentInChildren<Collider>();
        if (collider != null) bounds = collider.bounds;
        var collider2D = go.GetComponentInChildren<Collider2D>();
        if (bounds == null && collider2D != null) bounds = collider2D.bounds;
        if (bounds == null) return null;
        foreach (var camera in Camera.allCameras.OrderByDescending(c => c.depth))
        {
            if ((camera.cullingMask & (1 << go.layer)) == 0) continue;
            Vector3 viewport = camera.WorldToViewportPoint(bounds.Value.center);
            if (viewport.z >= 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f)
            {
                return (Vector2)camera.WorldToScreenPoint(bounds.Value.center);
            }
        }
        return null;
    }

    static void Key(string name)
    {
        KeyCode key;
        if (!Enum.TryParse(name, true, out key))
        {
            Console.WriteLine("? unknown key: " + name);
            return;
        }
        Input.PressKey(key);
        EngineHost.Frame();
        Input.ReleaseKey(key);
        EngineHost.Frame();
    }

    // The loaded scenes as text: active objects, their texts, sprite names and state.
    static string Show()
    {
        var text = new StringBuilder();
        text.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- frame {0}, time {1:F2}s", Time.frameCount, Time.time));
        foreach (var root in EngineHost.Roots())
        {
            if ((root.hideFlags & HideFlags.HideInHierarchy) == 0) Describe(root, 0, text);
        }
        return text.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder text)
    {
        if (!go.activeInHierarchy) return;
        var parts = new List<string>();
        foreach (var component in go.GetComponents<Component>())
        {
            if (component is Transform) continue;
            var behaviour = component as Behaviour;
            string part = component.GetType().Name + (behaviour != null && !behaviour.enabled ? " (off)" : "");
            foreach (var property in new[] { "text", "Value", "CurrentSprite", "sprite", "isOn", "isPlaying" })
            {
                var info = component.GetType().GetProperty(property);
                if (info == null || info.GetIndexParameters().Length > 0) continue;
                var value = info.GetValue(component);
                if (value is string && property == "CurrentSprite") part += " sprite=" + value;
                else if (value is string) part += " \"" + value + "\"";
                else if (value is UnityEngine.Object) part += " " + property + "=" + ((UnityEngine.Object)value).name;
                else if (value is bool && (bool)value) part += " " + property;
            }
            parts.Add(part);
        }
        text.Append(new string(' ', depth * 2)).Append(go.name);
        if (parts.Count > 0) text.Append(" [").Append(string.Join(", ", parts)).Append(']');
        text.AppendLine();
        foreach (Transform child in go.transform) Describe(child.gameObject, depth + 1, text);
    }
}

// Stand-in for UnityEngine.LayerMask (the Unity engine is not part of this project).
// Unity's built-in layers keep their numbers; the project's own layers (its settings are not part of this
// project) get the next free user layer, from 8, the first time they are named.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        const int MaxLayers = 32;
        static readonly List<string> s_Layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Layers)
            {
                int layer = s_Layers.IndexOf(layerName);
                if (layer >= 0) return layer;
                if (s_Layers.Count >= MaxLayers) return -1;
                s_Layers.Add(layerName);
                return s_Layers.Count - 1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}

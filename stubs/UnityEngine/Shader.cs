// Stand-in for UnityEngine.Shader (the Unity engine is not part of this project): nothing is rendered;
// a shader is its name, and Find gives the one shader of each name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        static Shader() { EngineHost.Resetting += () => globalMaximumLOD = int.MaxValue; }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                Shader shader;
                if (!s_Shaders.TryGetValue(name, out shader)) s_Shaders[name] = shader = new Shader { name = name };
                return shader;
            }
        }
    }
}

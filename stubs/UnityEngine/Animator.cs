// Stand-in for UnityEngine.Animator and AnimatorStateInfo (the Unity engine is not part of this project).
// Nothing is animated: the animator records the state it is told to play and the parameters it is given.
// StringToHash is the CRC-32 of the name, so a hash is the same from run to run.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        const string BaseLayer = "Base Layer.";
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        int m_StateHash;

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            int hash = (int)Crc32.Compute(Encoding.UTF8.GetBytes(name));
            lock (s_Names) s_Names[hash] = name;
            return hash;
        }

        public void Play(string stateName) { Play(StringToHash(stateName)); }
        public void Play(int stateNameHash) { m_StateHash = stateNameHash; }
        public void SetTrigger(int id) { m_Triggers.Add(id); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }

        // The state last played, on its layer (the base layer).
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string name;
            lock (s_Names) s_Names.TryGetValue(m_StateHash, out name);
            if (name == null) return new AnimatorStateInfo(m_StateHash, m_StateHash);
            string shortName = name.StartsWith(BaseLayer) ? name.Substring(BaseLayer.Length) : name;
            return new AnimatorStateInfo(StringToHash(shortName), StringToHash(BaseLayer + shortName));
        }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, int fullPathHash)
        {
            this.shortNameHash = shortNameHash;
            this.fullPathHash = fullPathHash;
        }

        public int shortNameHash { get; }
        public int fullPathHash { get; }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == shortNameHash || hash == fullPathHash;
        }
    }
}

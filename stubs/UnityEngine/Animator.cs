// Part of the Unity engine stand-in: UnityEngine.Animator, as a plain recorder of the state it is told to play
// (no controller asset, no transitions). Minimal: what the Cinemachine stand-in's state-driven camera reads.
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_FullPathHash;
        internal int m_ShortNameHash;

        public int fullPathHash { get { return m_FullPathHash; } }
        public int shortNameHash { get { return m_ShortNameHash; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPathHash || hash == m_ShortNameHash;
        }
    }

    public class Animator : Behaviour
    {
        // The states played so far, per layer; a layer nothing was played on is in the state with hash 0.
        readonly System.Collections.Generic.Dictionary<int, int> m_States = new System.Collections.Generic.Dictionary<int, int>();

        public void Play(string stateName) { Play(StringToHash(stateName), -1); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1); }

        public void Play(int stateNameHash, int layer)
        {
            m_States[layer < 0 ? 0 : layer] = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            m_States.TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo { m_FullPathHash = hash, m_ShortNameHash = hash };
        }

        // Unity's hash of a state or parameter name: the CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }
    }
}

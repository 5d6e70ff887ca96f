// Stand-in for UnityEngine.Animation, AnimationState and AnimationClip (the Unity engine is not part of this project).
// Nothing is animated: Play records the clip asked for. Clip data is not written, so every named clip
// exists as a blank clip, which lasts one second.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        string m_CurrentClip;

        public AnimationState this[string name] { get { return State(name); } }

        public bool Play(string animation)
        {
            m_CurrentClip = animation;
            return true;
        }

        public AnimationClip GetClip(string name) { return State(name).clip; }

        AnimationState State(string name)
        {
            AnimationState state;
            if (!m_States.TryGetValue(name, out state))
            {
                state = new AnimationState(new AnimationClip { name = name });
                m_States[name] = state;
            }
            return state;
        }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip) { this.clip = clip; }

        public AnimationClip clip { get; }
        public float speed { get; set; } = 1f;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; } = 1f;
    }
}

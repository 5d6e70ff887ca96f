// Stand-in for UnityEngine.Gradient (the Unity engine is not part of this project): a colour gradient, held and passed on.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
    }
}

// Stand-in for UnityEngine.SystemInfo (the Unity engine is not part of this project):
// the device is this machine.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // The memory this machine makes available, in megabytes.
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L)); } }
    }
}

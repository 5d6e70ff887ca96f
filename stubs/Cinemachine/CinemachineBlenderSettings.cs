// Stand-in for Cinemachine's Cinemachine.CinemachineBlenderSettings (Cinemachine, a Unity package, is not part of this project).
// An asset of custom blends between cameras named by their GameObjects; "**ANY CAMERA**" stands for any camera.
namespace Cinemachine
{
    public class CinemachineBlenderSettings : UnityEngine.ScriptableObject
    {
        public const string kBlendFromAnyCameraLabel = "**ANY CAMERA**";

        [System.Serializable]
        public struct CustomBlend
        {
            public string m_From;
            public string m_To;
            public CinemachineBlendDefinition m_Blend;
        }

        public CustomBlend[] m_CustomBlends = new CustomBlend[0];

        // The blend from one camera to another: the exact pair first, then either side as any camera.
        internal CinemachineBlendDefinition GetBlendForVirtualCameras(string fromCameraName, string toCameraName, CinemachineBlendDefinition defaultBlend)
        {
            string[][] pairs =
            {
                new[] { fromCameraName, toCameraName },
                new[] { kBlendFromAnyCameraLabel, toCameraName },
                new[] { fromCameraName, kBlendFromAnyCameraLabel }
            };
            foreach (string[] pair in pairs)
            {
                foreach (CustomBlend blend in m_CustomBlends)
                {
                    if (blend.m_From == pair[0] && blend.m_To == pair[1])
                    {
                        return blend.m_Blend;
                    }
                }
            }
            return defaultBlend;
        }
    }
}

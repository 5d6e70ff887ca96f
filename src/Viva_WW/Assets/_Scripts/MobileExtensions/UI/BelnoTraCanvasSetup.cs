/*
 * Each time it is enabled, switches the Canvas on this object to screen-space-camera rendering and
 * points it at CameraManager's main or GUI camera, as chosen in the inspector; other camera types
 * leave worldCamera unchanged.
 */
using UnityEngine;

namespace RalvoRo
{
    [RequireComponent(typeof(Canvas))]
    public class BelnoTraCanvasSetup : MonoBehaviour
    {
        [SerializeField]
        eCameraTypes m_CameraToAttachTo;

        public void OnEnable()
        {
            Canvas canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;

            if (m_CameraToAttachTo == eCameraTypes.MAIN)
            {
                canvas.worldCamera = CameraManager.Instance.MainCamera;
            }
            else if (m_CameraToAttachTo == eCameraTypes.GUI)
            {
                canvas.worldCamera = CameraManager.Instance.GUICamera;
            }
        }
    }
}

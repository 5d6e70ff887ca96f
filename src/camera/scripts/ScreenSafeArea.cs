using UnityEngine;

namespace Landano.Hardware
{
    /// <summary>
    /// The part of the screen that nothing of the device (notch, rounded corners, home bar) covers.
    /// </summary>
    public static class ScreenSafeArea
    {
        #region Properties

        /// <summary>
        /// The safe area's size as a share of the screen's, kept centred: the wider inset of each axis is taken
        /// on both of its sides, so the GUI can shrink towards the centre and stay symmetric.
        /// </summary>
        public static Vector2 NormalizedSymmetricSize
        {
            get
            {
                Rect safeArea = Screen.safeArea;
                float width = Screen.width;
                float height = Screen.height;

                float insetX = Mathf.Max(safeArea.xMin, width - safeArea.xMax);
                float insetY = Mathf.Max(safeArea.yMin, height - safeArea.yMax);

                return new Vector2((width - 2.0f * insetX) / width, (height - 2.0f * insetY) / height);
            }
        }

        #endregion
    }
}

namespace TelraTia.BelnoTra.Utilities
{
    /// <summary>
    /// The screen's size in GUI units: what the GUI camera shows, its orthographic height by its aspect.
    /// The GUI is laid out for a 1024 x 768 screen, so these are 1024 and 768 on such a screen.
    /// </summary>
    public static class ScreenUtility
    {
        #region Properties

        public static float ScreenHeight
        {
            get { return CameraManager.Instance.GUICamera.orthographicSize * 2.0f; }
        }

        public static float ScreenWidth
        {
            get { return ScreenHeight * CameraManager.Instance.GUICamera.aspect; }
        }

        #endregion
    }
}

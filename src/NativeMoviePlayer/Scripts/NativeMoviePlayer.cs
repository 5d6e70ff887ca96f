using TelraTia.VideoResources;

/// <summary>
/// Plays a VideoResource full screen with the device's own movie player (NativeMoviePlayerWorker_Android):
/// the resource's buttons, controls, skip rule and scaling are handed to the native player, then the movie
/// (with its separate audio file, if any) or its URL. The native player reports to the object named MODULE_KEY.
/// </summary>
public static class NativeMoviePlayer
{
    #region Static Variables

    // The folder of the movies in StreamingAssets, also the name the native player reports to.
    public const string MODULE_KEY = "NativeMoviePlayer";

    public static readonly string STREAMING_ASSETS_PATH = "Assets/StreamingAssets/" + MODULE_KEY;

    #endregion

    #region Enumerations

    // MUST MATCH MOVIEPLAYERCONTROLLER.JAVA (the same order as VideoResource.eScaleType)
    public enum eScaleType
    {
        NONE = 0,                             // no scale
        FIT_BEST,                             // scale video as much as possible without showing black bars above and below
        FIT_HEIGHT,                           // scale video to fit vertically to screen width so there are black bars above and below
        FIT_WIDTH,                            // scale video to fit horizontally to screen width so there are black bars left and right
        FULLSCREEN,
    }

    #endregion

    #region Public Operations

    public static void Play(VideoResource resource)
    {
        // The movie can only be skipped once it has been watched enough times.
        NativeMoviePlayerWorker_Android.CanSkip = resource.CanSkip;
        NativeMoviePlayerWorker_Android.UseSkipButton = resource.UseSkipButton;
        NativeMoviePlayerWorker_Android.ShowSkipButtonAtStart = resource.ShowSkipButtonAtStart;
        NativeMoviePlayerWorker_Android.IsSkipButtonAlwaysVisible = resource.IsSkipButtonAlwaysVisible;
        NativeMoviePlayerWorker_Android.UseFullScreenTransparentSkipButton = resource.UseFullScreenTransparentSkipButton;
        NativeMoviePlayerWorker_Android.SkipDelay = resource.SkipDelay;

        NativeMoviePlayerWorker_Android.UseActionButton = resource.UseActionButton;
        NativeMoviePlayerWorker_Android.ShowActionButtonAtStart = resource.ShowActionButtonAtStart;
        NativeMoviePlayerWorker_Android.IsActionButtonAlwaysVisible = resource.IsActionButtonAlwaysVisible;

        NativeMoviePlayerWorker_Android.UseNativeControls = resource.UseNativeControls;
        NativeMoviePlayerWorker_Android.ShowNativeControlsAtStart = resource.ShowNativeControlsAtStart;
        NativeMoviePlayerWorker_Android.AreNativeControlsAlwaysVisible = resource.AreNativeControlsAlwaysVisible;

        NativeMoviePlayerWorker_Android.UseSeparateAudioFile = resource.UseSeparateAudioFile;
        NativeMoviePlayerWorker_Android.ScaleType = (eScaleType)resource.ScaleType;

        LocalVideoResource localResource = resource as LocalVideoResource;
        HTTPVideoResource httpResource = resource as HTTPVideoResource;

        if (localResource != null)
        {
            NativeMoviePlayerWorker_Android.Play(localResource.VideoFilePath, localResource.AudioFilePath, MODULE_KEY);
        }
        else if (httpResource != null)
        {
            NativeMoviePlayerWorker_Android.PlayURL(httpResource.URL, MODULE_KEY);
        }
    }

    #endregion
}

/*
 * Turns video playback start, completion and skip callbacks into telemetry events, but only for
 * two videos recognised by an exact filename match; any other filename logs nothing. Start events
 * carry no parameters. Completion and skip share one "completed" event name per video and differ
 * only in their "result" parameter. LogTelemetryEvent builds that parameter dictionary and passes
 * it to LandanoTelemetryWrapper.LogEvent.
 */
using System.Collections.Generic;

namespace TelraTia.Videos.Views.Telemetry {
    public static class VideoPlayerViewTelemetry {
        private static class EventNames
        {
            public const string LANDANO_INTRO_COMPLETED = "Intro.Landano_Completed";
            public const string LANDANO_INTRO_STARTED = "Intro.Landano_Started";
            public const string GAME_INTRO_COMPLETED = "Intro.Game_Completed";
            public const string GAME_INTRO_STARTED = "Intro.Game_Started";
        }

        /// <summary>
        /// These strings are the only values sent under the "result" key.
        /// </summary>
        private static class ResultParameterValues
        {
            public const string NOT_SKIPPED = "not skipped";
            public const string SKIPPED = "skipped";
        }

        /// <summary>
        /// Compared with ==, so matching is exact and case-sensitive; a filename that keeps an
        /// extension such as ".mp4" matches neither.
        /// </summary>
        private static class VideoNames
        {
            public const string LANDANO_INTRO = "LandanoSplashScreen";
            public const string GAME_INTRO = "Intro";
        }

        private const string DEBUG_TAG = "Videos";

        public static void OnPlaybackCompleted(string filename) {
            if (filename == VideoNames.LANDANO_INTRO) {
                LogTelemetryEvent(EventNames.LANDANO_INTRO_COMPLETED, ResultParameterValues.NOT_SKIPPED);
            }
            else if (filename == VideoNames.GAME_INTRO) {
                LogTelemetryEvent(EventNames.GAME_INTRO_COMPLETED, ResultParameterValues.NOT_SKIPPED);
            }
        }

        /// <summary>
        /// Logs the same event name as OnPlaybackCompleted, so a skipped video counts as completed
        /// and is told apart only by result = "skipped".
        /// </summary>
        public static void OnPlaybackSkipped(string filename) {
            if (filename == VideoNames.LANDANO_INTRO) {
                LogTelemetryEvent(EventNames.LANDANO_INTRO_COMPLETED, ResultParameterValues.SKIPPED);
            }
            else if (filename == VideoNames.GAME_INTRO) {
                LogTelemetryEvent(EventNames.GAME_INTRO_COMPLETED, ResultParameterValues.SKIPPED);
            }
        }

        public static void OnPlaybackStarted(string filename) {
            if (filename == VideoNames.LANDANO_INTRO) {
                LogTelemetryEvent(EventNames.LANDANO_INTRO_STARTED);
            }
            else if (filename == VideoNames.GAME_INTRO) {
                LogTelemetryEvent(EventNames.GAME_INTRO_STARTED);
            }
        }

        /// <summary>
        /// When result is null, parameters stays null rather than an empty dictionary, so the event
        /// is logged with no parameters.
        /// </summary>
        private static void LogTelemetryEvent(string name, string result = null) {
            Dictionary<string, string> parameters = null;

            if (result != null) {
                parameters = new Dictionary<string, string>();
                parameters["result"] = result;
            }

            LandanoTelemetryWrapper.LogEvent(name, parameters, false);
        }
    } // VideoPlayerViewTelemetry
}

/*
 * Maps six VideoAspectRatio modes to functions that turn a source size and the current target size
 * into the size the target should take. GetMethod returns null for a mode missing from the table,
 * and VideoTarget.Resize then skips resizing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace TelraTia.Videos.Utilities
{
    public static class ScalingMethods
    {
        public delegate Vector2 ScalingMethod(Vector2 sourceSize, Vector2 targetSize);

        private static readonly IDictionary<VideoAspectRatio, ScalingMethod> Methods = new Dictionary<VideoAspectRatio, ScalingMethod>
        {
            { VideoAspectRatio.FitHorizontally, FitHorizontally },
            { VideoAspectRatio.FitInside, FitInside },
            { VideoAspectRatio.FitOutside, FitOutside },
            { VideoAspectRatio.FitVertically, FitVertically },
            { VideoAspectRatio.NoScaling, NoScaling },
            { VideoAspectRatio.Stretch, Stretch }
        };


        //----------------------------------------------------------
        public static ScalingMethod GetMethod(VideoAspectRatio aspectRatio)
        {
            ScalingMethod method = null;

            if (Methods.ContainsKey(aspectRatio) == true)
            {
                return Methods[aspectRatio];
            }

            return method;
        }


        //----------------------------------------------------------
        private static Vector2 NoScaling(Vector2 sourceSize, Vector2 targetSize)
        {
            // The target size is ignored; the target takes the video's own size.
            return sourceSize;
        }

        /// <summary>
        /// Example: a 1920x1080 source on an 800x600 target gives height 600 and width
        /// 1920*600/1080 = 1066.67. A zero source height makes the float division give infinity or
        /// NaN rather than throw.
        /// </summary>
        private static Vector2 FitVertically(Vector2 sourceSize, Vector2 targetSize)
        {
            Vector2 size = Vector2.zero;

            size.y = targetSize.y;
            size.x = (sourceSize.x * size.y) / sourceSize.y;

            return size;
        }

        /// <summary>
        /// Example: 1920x1080 on 800x600 gives width 800 and height 1080*800/1920 = 450.
        /// </summary>
        private static Vector2 FitHorizontally(Vector2 sourceSize, Vector2 targetSize)
        {
            Vector2 size = Vector2.zero;

            size.x = targetSize.x;
            size.y = (sourceSize.y * size.x) / sourceSize.x;

            return size;
        }

        /// <summary>
        /// Scales both sides by one factor so the whole source fits. Example: 1920x1080 (1.78) is
        /// wider than 800x600 (1.33), so the factor is 800/1920 and the result is 800x450; a
        /// 1080x1920 source takes the height branch, factor 600/1920, giving 337.5x600.
        /// </summary>
        private static Vector2 FitInside(Vector2 sourceSize, Vector2 targetSize)
        {
            float fitValue = 1.0f;

            // If the source is "wider" in relation to height compared to the target then fit horizontally.
            // Width / height = aspect ratio.
            if (sourceSize.x / sourceSize.y > targetSize.x / targetSize.y)
            {
                fitValue = targetSize.x / sourceSize.x;
            }
            else
            {
                fitValue = targetSize.y / sourceSize.y;
            }

            return sourceSize * fitValue;
        }

        /// <summary>
        /// Scales so the target is covered and the source overflows one side. Example: 1920x1080 on
        /// 800x600 takes the first branch, giving 1066.67x600; a 1080x1920 source takes the second,
        /// where 600 times the target aspect is the target width 800 and the height is 800/0.5625 =
        /// 1422.22.
        /// </summary>
        private static Vector2 FitOutside(Vector2 sourceSize, Vector2 targetSize)
        {
            Vector2 size = Vector2.zero;

            float sourceAspect = GetAspectRatio(sourceSize);
            float targetAspect = GetAspectRatio(targetSize);

            // If the source is "wider" in relation to the target then fit vertically.
            // Width / height = aspect ratio.
            if (targetAspect < sourceAspect)
            {
                size.y = targetSize.y;
                size.x = size.y * sourceAspect;
            }
            else
            {
                size.x = targetSize.y * targetAspect;
                size.y = size.x / sourceAspect;
            }

            return size;
        }

        private static Vector2 Stretch(Vector2 sourceSize, Vector2 targetSize)
        {
            // Aspect ratio is not kept; the result is the target's current size.
            return targetSize;
        }


        //----------------------------------------------------------
        private static float GetAspectRatio(Vector2 size)
        {
            // Width / height = aspect ratio.
            float aspectRatio = 0.0f;

            // A zero side returns 0 instead of dividing by zero.
            if (size.x != 0.0f && size.y != 0.0f)
            {
                aspectRatio = size.x / size.y;
            }

            return aspectRatio;
        }
    }
}

/*
 * Forwards a flow action key to the FlowManager with additive scene loading, or logs a warning
 * when the key is null or empty.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace TelraTia.Videos.Views
{
    internal static class VideoPlayerViewFlow
    {
        #region Constants
        private const string DEBUG_TAG = "Videos";
        #endregion

        public static void TriggerAction(string actionKey, Dictionary<string, object> parameters = null)
        {
            if (string.IsNullOrEmpty(actionKey) == false)
            {
                // Additive mode keeps already loaded scenes when the action loads one.
                FlowManager.Instance.TriggerAction(actionKey, parameters, null, LoadSceneMode.Additive);
            }
            else
            {
                Debudge.LogWarningFormat(DEBUG_TAG, "[{0}] Flow action key is null or empty.", DEBUG_TAG);
            }
        }
    }
}

/*
 * Base store screen that logs a StoreEntry telemetry event on load and sets the age gate on every
 * child StoreBuyButton. It closes itself when a failed age-gate result arrives on focus. The entry
 * event records the view the store was opened from, plus any parameters a subclass adds. Closing
 * either triggers CLOSE or jumps to the originating view through a GO_TO_ action.
 */
using TelraTia.Telemetry;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using TelraTia.AgeGates;
using TelraTia.StoreFront;
using UnityEngine;

namespace TelraTia.StoreFront.Views
{
    /// <summary>
    /// View class that generically handles store instances.
    /// </summary>
    public class StoreView : View
    {
        protected const string FLOW_CLOSE_KEY = "CLOSE";
        protected const string GO_TO_PREFIX = "GO_TO_";

        private const string DUPLICATE_PARAMETER_KEY_WARNING = "Tried to overwrite parameter '{0}' for telemetry event '{1}'";
        private const string FROM_VIEW_KEY_NAME = "FromView";
        private const string STORE_ENTRY_EVENT_NAME = "StoreEntry";
        private const string AGE_GATE_RESULT_KEY = "RESULT";

        /// <summary>
        /// One event object shared by all StoreView instances; it is cleared before each use so
        /// parameters do not carry over between entries.
        /// </summary>
        private static readonly TelemetryEvent m_FromViewTelemetryEvent = new TelemetryEvent(STORE_ENTRY_EVENT_NAME);

        [SerializeField]
        [Header("Store View")]
        protected string m_SettingsViewKey = "SETTINGS";

        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            base.OnViewLoaded(parameters);

            OnViewLoadedTelemetry();
			InitializeButtons(IsAgeGateEnabled());
        }

        public override void GainFocus(Dictionary<string, object> parameters)
        {
            base.GainFocus(parameters);

            // CASE: Age gate failed. Leave the store view.
            if (parameters.ContainsKey(AGE_GATE_RESULT_KEY) && (AgeGate.eResult)parameters[AGE_GATE_RESULT_KEY] == AgeGate.eResult.FAILED)
            {
                CloseStore();
            }
        }

        protected virtual void OnViewLoadedTelemetry()
        {
            LogStoreEntry();
        }

        protected virtual void LogStoreEntry()
        {
            // No event is logged when the store was opened without a FromViewKey.
            if (!string.IsNullOrEmpty(FromViewKey))
            {
                m_FromViewTelemetryEvent.ClearParameters();
                m_FromViewTelemetryEvent.AddParameter(FROM_VIEW_KEY_NAME, FromViewKey);
                AddCustomStoreEntryParameters();
                LandanoTelemetry.LogEvent(m_FromViewTelemetryEvent);
            }
        }

        protected virtual void AddCustomStoreEntryParameters()
        {
            IDictionary<string, string> addedParameters = m_FromViewTelemetryEvent.GetParameters;

            IDictionary<string, string> storeEntryParameters = GetCustomStoreEntryParameters();

            // Custom parameters never overwrite existing ones. A subclass that returns a
            // "FromView" entry gets a warning, and the original value is kept.
            if (storeEntryParameters != null && storeEntryParameters.Count > 0)
            {
                foreach (KeyValuePair<string, string> kvp in storeEntryParameters)
                {
                    if (!addedParameters.ContainsKey(kvp.Key))
                    {
                        m_FromViewTelemetryEvent.AddParameter(kvp.Key, kvp.Value);
                    }
                    else
                    {
                        string warning = string.Format(DUPLICATE_PARAMETER_KEY_WARNING, kvp.Key, m_FromViewTelemetryEvent.EventName);
                        Debug.LogWarning(warning);
                    }
                }
            }
        }

        /// <summary>
        /// The default adds nothing. Subclasses override this to return extra event parameters, and
        /// null or an empty dictionary is accepted.
        /// </summary>
        protected virtual IDictionary<string, string> GetCustomStoreEntryParameters()
        {
            return null;
        }

        protected virtual void CloseStore()
        {
			// If the originating view is still on the flow stack, the store simply closes.
			// Otherwise it navigates there; for example, FromViewKey "MAIN" triggers "GO_TO_MAIN".
			if (FlowManager.Instance.IsViewOnTheStack(FromViewKey))
			{
				FlowManager.Instance.TriggerAction(FLOW_CLOSE_KEY, null, null, LoadSceneMode.Additive);
			}
			else
			{
				FlowManager.Instance.TriggerAction(GO_TO_PREFIX + FromViewKey, null, null, LoadSceneMode.Additive);
			}
        }

		/// <summary>
		/// Enable or disable the age gate on child buttons.
		/// </summary>
		/// <param name="isAgeGateEnabled">If set to <c>true</c> is age gate enabled.</param>
		private void InitializeButtons(bool isAgeGateEnabled)
		{
			// The true argument includes inactive children, so buttons hidden at load also receive
			// the flag.
			StoreBuyButton[] buttons = GetComponentsInChildren<StoreBuyButton>(true);
			foreach (StoreBuyButton button in buttons)
			{
                if (button != null)
                {
    				button.IsAgeGateEnabled = isAgeGateEnabled;
                }
			}
		}


		private bool IsAgeGateEnabled()
		{
			// The gate is on unless FromViewKey contains the settings key. With the default
			// "SETTINGS", opening from "SETTINGS_MENU" turns it off, while an empty FromViewKey
			// keeps it on.
			return string.IsNullOrEmpty(FromViewKey) || !FromViewKey.Contains(m_SettingsViewKey);
		}
    }
}

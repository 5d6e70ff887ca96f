/*
 * Birth year age gate that records under PASSED_ADVERTISEMENT_AGEGATE whether the advertisement
 * gate was passed, then moves on through the flow manager. Awake shows the message box or the age
 * gate object according to configuration, and hides both for paid users or when no advertisement
 * warning is needed. Success saves true and advances. Failure saves false and then quits or
 * advances, depending on configuration.
 */
using UnityEngine;
using UnityEngine.Serialization;
using TelraTia.AgeGates.Legacy.Views;
using UnityEngine.SceneManagement;
using Landano.Advertisements.Utilities;
using TelraTia.AgeGates;
using TelraTia.AgeGates.Utilities;

namespace Landano.Advertisements.Views
{
    /// <summary>
	/// Birth year age gate shown before advertisements are enabled
	/// </summary>
    public class AdvertisementAgeGate : BirthYearAgeGateView
    {
        /// <summary>
        /// Configuration key that picks the message box over the age gate object; it is read with a
        /// default of true.
        /// </summary>
        private const string USE_MESSAGE_BOX_KEY = "UseMessageBox";

        private const string PASSED_ADVERTISEMENT_AGEGATE_KEY = "PASSED_ADVERTISEMENT_AGEGATE";
        private const string EXIT_ON_FAIL_KEY = "ExitOnAdvertisementAgeGateFail";

        /// <summary>
        /// Flow action used after passing or skipping the gate; subclasses change it by overriding
        /// NextViewKey.
        /// </summary>
        private const string DEFAULT_NEXT_VIEW_KEY = "GO_TO_MAIN_MENU";

        protected virtual string NextViewKey { get { return DEFAULT_NEXT_VIEW_KEY; } }

        private bool m_SkipAdCheck = false;

        [FormerlySerializedAs("m_AgeGate")]
        [SerializeField]
        private GameObject m_AgeGateObject = null;
        [SerializeField]
        private GameObject m_MessageBox = null;


        private bool m_UseMessageBox = true;

        protected override void Awake()
        {
            base.Awake();

            // True when no advertisement warning is required, which hides both objects below and
            // lets LateUpdate advance.
            m_SkipAdCheck = !AdvertisementHelper.ShouldShowAdvertisementWarning();

            m_UseMessageBox = ConfigurationManager.Instance.GetBoolValue(USE_MESSAGE_BOX_KEY, true);
            if (m_UseMessageBox == true)
            {
                m_MessageBox.SetActive(true);
                m_AgeGateObject.SetActive(false);
            }
            else
            {
                m_MessageBox.SetActive(false);
                m_AgeGateObject.SetActive(true);
            }

            // Runs after the configured choice, so paid users and skipped checks always end with
            // both objects hidden.
            if (AdStoreInfo.IsPaidUser() || m_SkipAdCheck == true)
            {
                m_MessageBox.SetActive(false);
                m_AgeGateObject.SetActive(false);
            }
        }

        private void LateUpdate()
        {
            // Checked every frame, so while this holds the pass is saved and the next view is
            // triggered again on each frame.
            if (AdStoreInfo.IsPaidUser() || m_SkipAdCheck == true)
            {
                SaveManager.Instance.Save(PASSED_ADVERTISEMENT_AGEGATE_KEY, true);
                FlowManager.Instance.TriggerAction(NextViewKey, null, null, LoadSceneMode.Additive);
            }
        }

        public override void OnNotify(ISubject subject, System.Object args)
        {
            base.OnNotify(subject, args);

            // A button with action key CLOSE counts as not passing. Quitting here defaults to off,
            // while OnFailed reads the same key with a default of on.
            if (subject is UIButton && (subject as UIButton).m_ActionKey == "CLOSE")
            {
                SaveManager.Instance.Save(PASSED_ADVERTISEMENT_AGEGATE_KEY, false);
                if( ConfigurationManager.Instance.GetBoolValue(EXIT_ON_FAIL_KEY, false) == true )
                {
                    // for inspector developers that are going to call the close action in the button
                    // handle the exit, we don't necessarily have to exit the app, they could show an 
                    // ad message box instead later
                    Application.Quit();
                }
            }
        }

        protected override void OnFailed()
        {
            base.OnFailed();

            SaveManager.Instance.Save(PASSED_ADVERTISEMENT_AGEGATE_KEY, false);
            if (ConfigurationManager.Instance.GetBoolValue(EXIT_ON_FAIL_KEY, true) == true)
            {
                Application.Quit();
            } else
            {
                FlowManager.Instance.TriggerAction(NextViewKey, null, null, LoadSceneMode.Additive);
            }
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            SaveManager.Instance.Save(PASSED_ADVERTISEMENT_AGEGATE_KEY, true);
            FlowManager.Instance.TriggerAction(NextViewKey, null, null, LoadSceneMode.Additive);
        }
    }
}

/*
 * Decides from the advertisement helper settings whether to show a warning message box, a birth
 * year age gate, or one followed by the other before the next scene. A message box with no saved
 * birth year under MESSAGE_BOX_AGE_GATE opens the age gate when it is closed. The AGE_GATE modes
 * show the gate only where the country enables the mixed audience gate and no birth year is saved.
 * Otherwise they advance adults and warn underage users. Every advance raises
 * OnDidPassAdWarningView first.
 */
using System;
using TelraTia.AgeGates;
using TelraTia.AgeGates.Utilities;
using TelraTia.BelnoTra.Views.Dialogs;
using Landano.Advertisements.Configurations;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Landano.Advertisements.Views
{
	/// <summary>
	/// View that warns about advertisements and optionally shows an age gate before continuing
	/// </summary>
	public class AdvertisementWarningView : View
	{
		public const string PASSED_AGEGATE_KEY = "PASSED_ADVERTISEMENT_AGEGATE";

		/// <summary>
		/// Removing before adding means a handler subscribed twice still runs only once.
		/// </summary>
		public static event Action OnDidPassAdWarningView
		{
			add { m_OnDidPassAdWarningView -= value; m_OnDidPassAdWarningView += value; }
			remove { m_OnDidPassAdWarningView -= value; }
		}
		private static event Action m_OnDidPassAdWarningView = null;

		[SerializeField]
		protected string m_NextSceneActionKey = "GO_TO_MAIN_MENU";

		[SerializeField]
		protected LoadSceneMode m_SceneLoadingMode = LoadSceneMode.Additive;

		[Header( "Warning Message" )]
		[SerializeField]
		protected string m_DialogMessageKey = "AGEGATE_DISABLE_ADS";

		protected virtual void ShowAdvertisementMessageBox( AdvertisementAdConfig.eWarningViewAction viewAction )
		{
			DialogBuilder builder = new DialogBuilder();
			{
				builder.IsLocalized = true;
				builder.ConfirmButtonText = "CONFIRM_BUTTON_MSG";
				builder.MessageText = m_DialogMessageKey;
				builder.TextSizeOverride = 32;
				// Closing the dialog continues to the age gate only when this mode is set and no
				// birth year is saved yet. Confirming always triggers the CLOSE flow action.
				if ( viewAction == AdvertisementAdConfig.eWarningViewAction.MESSAGE_BOX_AGE_GATE &&
					SaveManager.Instance.ContainsKey( "BIRTHYEAR" ) == false )
				{
					builder.Closed += ShowAdvertisementAgeGate;
					builder.Confirmed += TriggerCloseFlowAction;
				}
				else
				{
					builder.Closed += TriggerNextSceneFlowAction;
					builder.Confirmed += TriggerCloseFlowAction;
				}
			}
			builder.ShowDialog();
		}

		protected void TriggerCloseFlowAction()
		{
			FlowManager.Instance.TriggerAction( "CLOSE", null, null, LoadSceneMode.Additive );
		}

		protected void ShowAdvertisementAgeGate()
		{
			AgeGateBuilder builder = new AgeGateBuilder();
			{
				builder.ChallengeType = AdvertisementHelper.GetChallengeType();
				builder.FlowAction = AdvertisementHelper.GetFlowAction();
				builder.FullScreenCloseButtonEnabled = AdvertisementHelper.FullScreenCloseButtonEnabled();
				// The gate allows a single attempt and saves the entered birth year, so later
				// checks of BIRTHYEAR see it.
				builder.MaxAttempts = 1;
				builder.SaveBirthYear = true;	// consistency across platform
				builder.ShowResultMessage = false;
				builder.ShowLeavingAgeGate = false;
				{
					builder.Succeeded += AgeGateSucceeded;
					builder.Closed += OnAgeGateClosed;
				}
			}
			builder.ShowAgeGate();
		}

		/// <summary>
		/// Only in AGE_GATE_MESSAGE_BOX mode, and only for underage users or when no birth year
		/// exists, is the warning box shown. Advancing is left to OnAgeGateClosed.
		/// </summary>
		private void AgeGateSucceeded()
		{
			if ( AdvertisementHelper.GetWarningViewAction() == AdvertisementAdConfig.eWarningViewAction.AGE_GATE_MESSAGE_BOX )
			{
				if ( SaveManager.Instance.ContainsKey( "BIRTHYEAR" ) == false || AdvertisementHelper.IsUnderage() )
				{
					ShowAdvertisementMessageBox( AdvertisementAdConfig.eWarningViewAction.MESSAGE_BOX );
				}
			}
		}

		protected override void OnViewOpened()
		{
			base.OnViewOpened();
			if( AdvertisementHelper.ShouldShowAdvertisementWarning() == true )
			{
				AdvertisementAdConfig.eWarningViewAction viewAction = AdvertisementHelper.GetWarningViewAction();
				if ( viewAction == AdvertisementAdConfig.eWarningViewAction.MESSAGE_BOX || viewAction == AdvertisementAdConfig.eWarningViewAction.MESSAGE_BOX_AGE_GATE )
				{
					ShowAdvertisementMessageBox( viewAction );
				}
				else if ( viewAction == AdvertisementAdConfig.eWarningViewAction.AGE_GATE || viewAction == AdvertisementAdConfig.eWarningViewAction.AGE_GATE_MESSAGE_BOX )
				{
					// The gate is shown only when the country enables it and no birth year is
					// saved. A known adult skips straight to the next scene.
					if ( AdvertisementHelper.IsAdvertisementMixedAudienceGateEnabledByCountry() && SaveManager.Instance.ContainsKey( "BIRTHYEAR" ) == false )
					{
						ShowAdvertisementAgeGate();
					}
					else if ( AdvertisementHelper.IsUnderage() == false )
					{
						TriggerNextSceneFlowAction();
					}
					else
					{
						ShowAdvertisementMessageBox( AdvertisementAdConfig.eWarningViewAction.MESSAGE_BOX );
					}
				}
				else
				{
					TriggerNextSceneFlowAction();
				}
			}
			else
			{
				TriggerNextSceneFlowAction();
			}
		}

		protected void OnAgeGateClosed( AgeGate.eResult result )
		{
			// A cancelled gate leaves any earlier saved result untouched.
			if ( result != AgeGate.eResult.CANCELLED )
			{
				SaveManager.Instance.Save( PASSED_AGEGATE_KEY, result == AgeGate.eResult.SUCCESS );
			}

			// With exit on failure enabled, anything but SUCCESS, including CANCELLED, quits the
			// application.
			if ( AdvertisementHelper.ShouldExitOnAgeGateFailure() && result != AgeGate.eResult.SUCCESS )
			{
				Application.Quit();
			}
			else
			{
				// Underage users do not advance here; in AGE_GATE_MESSAGE_BOX mode
				// AgeGateSucceeded shows them the message box instead.
				if ( AdvertisementHelper.IsUnderage() == false )
				{
					TriggerNextSceneFlowAction();
				}
			}
		}

		protected virtual void TriggerNextSceneFlowAction ()
		{
			// The event is null with no subscribers, so it is checked before being raised.
			if( m_OnDidPassAdWarningView != null )
			{
				m_OnDidPassAdWarningView();
			}
			FlowManager.Instance.TriggerAction( m_NextSceneActionKey, null, null, m_SceneLoadingMode );
		}
	}
}

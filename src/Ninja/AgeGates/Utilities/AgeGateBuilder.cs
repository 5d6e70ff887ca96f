using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace TelraTia.AgeGates.Utilities
{
	/// <summary>
	/// Shows the age gate through the flow and tells its listeners how it ended.
	/// The age gate view finds the builder in its parameters (BUILDER_PARAMETER_KEY) and reports its answer to OnAgeGateClosed.
	/// </summary>
	public class AgeGateBuilder
	{
		public const string BUILDER_PARAMETER_KEY = "AgeGateBuilder";

		private const string DEFAULT_FLOW_ACTION = "GO_TO_AGE_GATE";

		private string m_FlowAction = DEFAULT_FLOW_ACTION;

		public event Action Succeeded;

		public event Action<AgeGate.eResult> Closed;

		public string FlowAction
		{
			get { return m_FlowAction; }
			set { m_FlowAction = value; }
		}

		// How the age gate view asks and answers: its challenge, its close button, the attempts it allows,
		// whether it saves the birth year and whether it shows its result or a leaving message.
		public AgeGate.eChallengeType ChallengeType { get; set; }
		public bool FullScreenCloseButtonEnabled { get; set; }
		public int MaxAttempts { get; set; }
		public bool SaveBirthYear { get; set; }
		public bool ShowResultMessage { get; set; }
		public bool ShowLeavingAgeGate { get; set; }

		public void ShowAgeGate()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add(BUILDER_PARAMETER_KEY, this);
			FlowManager.Instance.TriggerAction(m_FlowAction, parameters, null, LoadSceneMode.Additive);
		}

		/// <summary>
		/// Called by the age gate view once it is answered or dismissed.
		/// </summary>
		public void OnAgeGateClosed(AgeGate.eResult result)
		{
			if (result == AgeGate.eResult.SUCCESS && Succeeded != null)
			{
				Succeeded();
			}

			if (Closed != null)
			{
				Closed(result);
			}
		}
	}
}

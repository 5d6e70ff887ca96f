using System;
using System.Collections.Generic;
using TelraTia.AgeGates.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelraTia.AgeGates.Legacy.Views
{
	/// <summary>
	/// The legacy age gate: the user types a birth year on the view's keypad (buttons whose action keys are the
	/// digits 0 to 9). Once four digits are in, a year that makes the user at least m_MinimumAge passes the gate
	/// (OnSuccess); any other answer fails it (OnFailed). There is one attempt.
	/// Shown by an AgeGateBuilder, it closes with its RESULT and then reports it to the builder.
	/// </summary>
	public class BirthYearAgeGateView : View, IObserver
	{
		#region Constants

		private const int BIRTH_YEAR_LENGTH = 4;
		private const int MAXIMUM_AGE = 120;
		private const string RESULT_PARAMETER_KEY = "RESULT";
		private const string BIRTH_YEAR_SAVE_KEY = "BIRTHYEAR";

		#endregion

		#region Members

		[SerializeField]
		private int m_MinimumAge = 18;

		private string m_EnteredYear = string.Empty;
		private bool m_IsAnswered = false;

		#endregion

		#region Unity Interface

		private void Start()
		{
			UIButton[] buttons = GetComponentsInChildren<UIButton>(true);
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].RegisterObserver(this);
			}
		}

		#endregion

		#region Methods

		public virtual void OnNotify(ISubject subject, System.Object args)
		{
			UIButton button = subject as UIButton;
			if (m_IsAnswered || button == null || button.m_ActionKey == null
				|| button.m_ActionKey.Length != 1 || !char.IsDigit(button.m_ActionKey[0]))
			{
				return;
			}

			m_EnteredYear += button.m_ActionKey;
			if (m_EnteredYear.Length == BIRTH_YEAR_LENGTH)
			{
				m_IsAnswered = true;

				int age = DateTime.Now.Year - int.Parse(m_EnteredYear);
				bool passed = age >= m_MinimumAge && age <= MAXIMUM_AGE;
				if (passed)
				{
					OnSuccess();
				}
				else
				{
					OnFailed();
				}
				ReportToBuilder(passed ? AgeGate.eResult.SUCCESS : AgeGate.eResult.FAILED);
			}
		}

		private void ReportToBuilder(AgeGate.eResult result)
		{
			object builderParameter = null;
			AgeGateBuilder builder = m_Parameters.TryGetValue(AgeGateBuilder.BUILDER_PARAMETER_KEY, out builderParameter) ? builderParameter as AgeGateBuilder : null;
			if (builder == null)
			{
				return;
			}

			if (builder.SaveBirthYear)
			{
				SaveManager.Instance.Save(BIRTH_YEAR_SAVE_KEY, int.Parse(m_EnteredYear));
			}
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add(RESULT_PARAMETER_KEY, result);
			FlowManager.Instance.TriggerAction("CLOSE", parameters, () => builder.OnAgeGateClosed(result), LoadSceneMode.Additive);
		}

		protected virtual void OnFailed()
		{
		}

		protected virtual void OnSuccess()
		{
		}

		#endregion
	}
}

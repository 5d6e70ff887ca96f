/*
 * An intermediate view that, once loaded, frees memory and then forwards to the next flow action
 * named in its parameters, passing on the same dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class BufferView : View
{
	public const string NEXT_ACTION_KEY = "NEXT_ACTION";
	public const string BUFFER_FROM = "BUFFER_FROM";

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		string action = string.Empty;

		if (parameters.ContainsKey(NEXT_ACTION_KEY))
		{
			action = parameters[NEXT_ACTION_KEY].ToString();
			// The key is removed so the parameters passed on with the action no longer carry it.
			parameters.Remove(NEXT_ACTION_KEY);
		}

		if (parameters.ContainsKey("FROM"))
		{
			// Dictionary.Add throws if BUFFER_FROM is already present.
			parameters.Add(BUFFER_FROM, parameters["FROM"]);
		}

		if (parameters.ContainsKey("PAYOFF_TRAIN_CAMERA_PARAMETER"))
		{
			PayoffTrainCamera payoffTrainCamera = parameters["PAYOFF_TRAIN_CAMERA_PARAMETER"] as PayoffTrainCamera;
			payoffTrainCamera.OnSceneSwitch();
		}

		if (!string.IsNullOrEmpty(action))
		{
			StartCoroutine(CleanUpAndTransition(action, parameters));
		}
	}

	private IEnumerator CleanUpAndTransition(string action, Dictionary<string, object> parameters)
	{
		// Collecting managed garbage first lets UnloadUnusedAssets free assets that only collected
		// objects still referenced. The end-of-frame wait comes before the additive transition.
		System.GC.Collect();
		yield return UnityEngine.Resources.UnloadUnusedAssets();
		yield return new UnityEngine.WaitForEndOfFrame();

		FlowManager.Instance.TriggerAction(action, parameters, null, LoadSceneMode.Additive);
	}
}

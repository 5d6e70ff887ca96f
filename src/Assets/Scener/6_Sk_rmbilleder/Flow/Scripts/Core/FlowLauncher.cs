using UnityEngine;

/**
* Lives in the boot scene: initializes the FlowManager with the flow XML and launches the initial view
*/
public class FlowLauncher : MonoBehaviour
{
	[SerializeField]
	private string m_FlowPath = "XML/Flow";

	[SerializeField]
	private string m_InitialViewKey = "GAME_RELATED_INITIALIZER";

	private void Start()
	{
		FlowManager.Instance.Initialize(m_FlowPath, m_InitialViewKey);
		FlowManager.Instance.Launch();
	}
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security;
using Mono.Xml;
using System;

/// <summary>
/// Class in charge of managing the application flow, typically handling the display of one view at a time
/// Also manages the display/behavior of the loading screen and overlay
/// </summary>
public class FlowManager : Subject
{
	private const string DEBUDGE_TAG = "FlowManager";
	
	// ******** Default paths ************** //
	private const string DEFAULT_FLOW_RESOURCE_PATH = "XML/Flow";

	// ******** Preset values of depth for correct display by default ************* //
	public const float LOADING_DEPTH = -75.0f;
	public const float POPUP_DEPTH = -3.0f;
	public const float POPUP_DEPTH_OFFSET = -1.0f;
	public const float OVERLAY_DEPTH = -2.9f;
	public const float OVERLAY_OFFSET = 1.0f;

	// ********* String containing name of the script to be added ************ //
	public const string SCRIPT_NAME = "FlowManager";

	private static float m_LoadingDepth = LOADING_DEPTH;		// depth at which loading (screen) widget will be displayed
	private static float m_PopupDepth = POPUP_DEPTH;			// The higher the index, the closer the popup is from the camera
	private static float m_PopupDepthOffset = POPUP_DEPTH_OFFSET;	// Value added to the depth of the popup for each opened popup (up to the close one)
	private static float m_OverlayDepth = OVERLAY_DEPTH;		// Default value for the overlay offset from the camera


	/**
	* Delegate type for events of back button pressed
	*/
	public delegate void BackButtonPressed();

	/**
	* Delegate type for events of view displayed
	*/
	public delegate void OnViewDisplayed();

	/**
	* Delegate type for events of orientation changed
	*/
	public delegate void OrientationChanged(ScreenOrientation orientation);

	private bool m_IsTriggeringAction = false;
	private bool m_IsLoading = false;


	/**
	* Holds the views and actions loaded from the flow XML
	*/
	public struct sFlowManagerXMLData
	{
		public Dictionary<string, ViewNode> views;
		public Dictionary<string, ActionNode> flowActions;
	}

	protected Dictionary<string, ViewNode> m_Views = new Dictionary<string, ViewNode>();
	protected ViewStack m_ViewStack = new ViewStack();
	protected ViewStack m_ViewToPopStack = new ViewStack();
	protected Stack m_OverlayStack = new Stack();
	protected Dictionary<string, ActionNode> m_FlowActions = new Dictionary<string, ActionNode>();

	private OnViewDisplayed m_OnFinishLauching;
	private OnViewDisplayed m_CurrentOnViewDisplayedDelegate;
	private ActionNode m_CurrentActionNode;
	private LoadSceneMode m_CurrentLoadSceneMode;
	private bool m_IsAndroidBackButtonEnabled = true;

	private string m_ActionOnLaunch;
	private Dictionary<string, object> m_ActionParamOnLaunch;

	private int m_NbClosingViews = 0;
	private int m_NbOpeningViews = 0;

	private string m_InitialViewKey;

	public System.Action OnLoadingScreenHidden
	{
		get
		{
			return m_OnLoadingScreenHidden;
		}
		set
		{
			m_OnLoadingScreenHidden = value;
		}
	}

	public System.Action OnLoadingScreenShown
	{
		get
		{
			return m_OnLoadingScreenShown;
		}
		set
		{
			m_OnLoadingScreenShown = value;
		}
	}

	/**
	* Constructor
	*/
	public FlowManager()
	{
	}

	/**
	* Singleton handling
	*/
	public static FlowManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// An existing object named "FlowManager" is reused first. Only a newly created one
				// is marked DontDestroyOnLoad.
				GameObject flowManager = GameObject.Find("FlowManager");

				if (flowManager != null)
				{
					m_Instance = flowManager.GetComponent<FlowManager>();
				}

				if (m_Instance == null)
				{
					m_Instance = new GameObject("FlowManager").AddComponent<FlowManager>();
					DontDestroyOnLoad(m_Instance.gameObject);
				}
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Lets callers check for a manager without Instance creating one.
	/// </summary>
	public static bool IsInstanceNull
	{
		get
		{
			return m_Instance == null;
		}
	}

	/**
	* Public accessor/predicate to know whether the flow manager is handling actions/views/loading screen
	*/
	public bool IsBusy
	{
		get
		{
			return m_IsTriggeringAction || m_IsLoading || m_NbClosingViews > 0 || m_NbOpeningViews > 0;
		}
	}


	/**
	* Returns the current view
	*/
	public View CurrentView
	{
		get { return m_ViewStack.Peek(); }
	}

	/**
	* Returns the key of the last active view
	*/
	public string LastActiveViewKey { get; private set; }

	/**
	* Returns the key of the last used action
	*/
	public string LastUsedActionKey { get; private set; }

	/**
	* Returns the view node corresponding to the current view
	*/
	public ViewNode CurrentViewNode
	{
		get
		{
			ViewNode viewNode = null;
			View view = CurrentView;

			if (view != null && m_Views.ContainsKey(view.Key))
			{
				viewNode = m_Views[view.Key];
			}

			return viewNode;
		}
	}

	/**
	* Returns true if the touches are ignored during an action is being triggered.
	*/
	[SerializeField]
	[Tooltip ("Are the touches ignored during an action is being triggered.")]
	private bool m_IsIgnoringTouches = true;

	public bool IsIgnoringTouches
	{
		get { return m_IsIgnoringTouches; }
		set { m_IsIgnoringTouches = value; }
	}

	private System.Action m_OnLoadingScreenHidden;

	private System.Action m_OnLoadingScreenShown;

	/**
	* Public accessor to know whether the native Android back button handling is enabled
	*/
	public bool IsAndroidBackButtonEnabled
	{
		get { return m_IsAndroidBackButtonEnabled; }
		set { m_IsAndroidBackButtonEnabled = value; }
	}

	private BackButtonPressed m_OnBackButtonPressed = delegate() { };

	/**
	* Public accessor of the event to watch on back button pressed
	*/
	public BackButtonPressed OnBackButtonPressed
	{
		// The getter never returns null, so callers can invoke it without a check.
		get { return m_OnBackButtonPressed != null ? m_OnBackButtonPressed : delegate() { }; }
		// Assigning a delegate equal to one already in the invocation list leaves the event
		// unchanged.
		set { if (value == null || m_OnBackButtonPressed == null || !m_OnBackButtonPressed.GetInvocationList().Contains(value)) { m_OnBackButtonPressed = value; } }
	}

	private OrientationChanged m_OnOrientationChanged = delegate(ScreenOrientation orientation) { };

	/**
	* Public accessor of the event to watch on OrientationChanged
	*/
	public OrientationChanged OnOrientationChanged
	{
		get { return m_OnOrientationChanged != null ? m_OnOrientationChanged : delegate(ScreenOrientation orientation) { }; }
		set { if (value == null || m_OnOrientationChanged == null || !m_OnOrientationChanged.GetInvocationList().Contains(value)) { m_OnOrientationChanged = value; } }
	}

	[SerializeField]
	[Tooltip ("The prefab to use as the loading screen.")]
	private LoadingScreen m_LoadingPrefab;

	[Tooltip ("The instance of the loading screen. If no prefab, it will check if the instance already exist.")]
	[SerializeField]
	private LoadingScreen m_LoadingScreen;

	public LoadingScreen LoadingScreen
	{
		get { return m_LoadingScreen; }
	}

	public LoadingScreen LoadingScreenPrefab
	{
		set { m_LoadingPrefab = value; }
	}

	[SerializeField]
	[Tooltip ("The prefab to use as the overlay (semi-transparent plane) behind the popups.")]
	private GameObject m_OverlayPrefab;

	[SerializeField]
	[Tooltip ("The instance of the overlay. If no prefab, it will check if the instance already exist.")]
	private GameObject m_OverlayInstance;

	public GameObject OverlayPrefab
	{
		set { m_OverlayPrefab = value; }
	}

	private static FlowManager m_Instance;

	private static float? m_OverlayOffset;

	protected virtual void Awake()
	{
		LastActiveViewKey = string.Empty;
	}

	/**
	* Monobehaviour function called every frame
	*/
	protected void Update()
	{
		// automatically handle the default behavior of the android back button (as it's usually the case in Android applications)
		if (IsAndroidBackButtonEnabled && Input.GetKeyUp(KeyCode.Escape))
		{
			// OnAndroidBackButton is marked Conditional, so this call is compiled out unless
			// UNITY_ANDROID is defined.
			OnAndroidBackButton();
		}
	}

	/**
	* Callback at destruction
	*/
	protected override void OnDestroy()
	{
		base.OnDestroy();

		StopAllCoroutines();

		// Clearing the static lets the next Instance access find or create a new manager.
		m_Instance = null;
	}

	public static sFlowManagerXMLData Load(string path)
	{
		sFlowManagerXMLData xmlData;

		xmlData = new sFlowManagerXMLData();

		Dictionary<string, ViewNode> views = new Dictionary<string, ViewNode>();
		Dictionary<string, ActionNode> actions = new Dictionary<string, ActionNode>();

		try
		{
			TextAsset assets = Resources.Load(path) as TextAsset;
			SecurityParser parser = new SecurityParser();

			parser.LoadXml(assets.text);
			SecurityElement rootElement = parser.ToXml();

			if (!string.IsNullOrEmpty(rootElement.Attribute("loadingDepth")))
			{
				// These statics are shared by every load and keep their last parsed value across
				// Initialize calls.
				m_LoadingDepth = float.Parse(rootElement.Attribute("loadingDepth"));
			}

			if (!string.IsNullOrEmpty(rootElement.Attribute("popupDepth")))
			{
				m_PopupDepth = float.Parse(rootElement.Attribute("popupDepth"));
			}

			if (!string.IsNullOrEmpty(rootElement.Attribute("popupDepthOffset")))
			{
				m_PopupDepthOffset = float.Parse(rootElement.Attribute("popupDepthOffset"));
			}

			if (!string.IsNullOrEmpty(rootElement.Attribute("overlayDepth")))
			{
				m_OverlayDepth = float.Parse(rootElement.Attribute("overlayDepth"));
			}

			if (!string.IsNullOrEmpty(rootElement.Attribute("overlayOffset")))
			{
				// m_OverlayOffset stays null unless given here. In that case RefreshOverlay uses
				// m_OverlayDepth unless the view node has its own offset.
				m_OverlayOffset = float.Parse(rootElement.Attribute("overlayOffset"));
			}

			ArrayList actionNodes = rootElement.GetElementsByTagName("action");
			foreach (SecurityElement action in actionNodes)
			{
				ActionNode actionNode = ReadActionNodeFromXml(action);

				if (!actions.ContainsKey(actionNode.Key))
				{
					actions.Add(actionNode.Key, actionNode);
				}
				else
				{
					Debug.Log("An action with the key " + actionNode.Key + " already exists in the FlowManager");
				}
			}

			ArrayList viewsList = rootElement.GetElementsByTagName("view");

			List<SecurityElement> addedList = new List<SecurityElement>();

			// Views that name a base are only built once their base is already in the dictionary,
			// so each pass adds whatever has become resolvable. For example, with A based on B and
			// B having no base, the first pass adds B and the second adds A. A pass that adds
			// nothing ends the loop, which leaves a missing or circular base unresolved.
			while (viewsList.Count > 0)
			{
				addedList.Clear();

				foreach (SecurityElement view in viewsList)
				{
					ViewNode viewNode = null;

					string baseViewKey = view.Attribute("base");

					if (string.IsNullOrEmpty(baseViewKey))
					{
						viewNode = new ViewNode(view);
					}
					else if (views.ContainsKey(baseViewKey))
					{
						viewNode = new ViewNode(view, views[baseViewKey]);
					}
					else
					{
						continue;
					}

					if (!views.ContainsKey(viewNode.Key))
					{
						views.Add(viewNode.Key, viewNode);

						addedList.Add(view);
					}
					else
					{
						// A duplicate is never added to addedList, so it stays in viewsList and is
						// retried on every later pass. If only duplicates remain, the loop ends
						// through the error branch below.
						Debug.LogWarning("A view with the key " + viewNode.Key + " already exists");
					}
				}

				if (addedList.Count > 0)
				{
					foreach (SecurityElement addedElement in addedList)
					{
						viewsList.Remove(addedElement);
					}
				}
				else
				{
					Debug.LogError("There are remaining views to be added, however no more views can be qualified. Fix your inheritance hierarchies!");
					break;
				}
			}
		}
		catch (System.Exception ex)
		{
			// Any failure, including a missing resource (assets is null), returns the struct with
			// both dictionaries null. Depth values parsed before the failure keep their new
			// values.
			Debug.Log(ex.ToString());
            return xmlData;
		}

		xmlData.views = views;
		xmlData.flowActions = actions;

		return xmlData;
	}

	/**
	* Initializes the flow manager with the views and actions defined in the XML at the given resource path
	*/
	public void Initialize(string path = DEFAULT_FLOW_RESOURCE_PATH, string initialViewKey = null)
	{
		if (!string.IsNullOrEmpty(path))
		{
			sFlowManagerXMLData data = Load(path);
			m_Views = data.views;
			m_FlowActions = data.flowActions;
			m_IsTriggeringAction = false;
			m_IsLoading = false;
		}

		if (!string.IsNullOrEmpty(initialViewKey))
		{
			m_InitialViewKey = initialViewKey;
		}
	}

	public void Launch()
	{
		if (!string.IsNullOrEmpty(m_InitialViewKey))
		{
			// Argument order is key, view, loading, popup, reload, reposition, overlay,
			// unstackAll, unstackPrevious. The first view uses no loading screen and is
			// repositioned.
			ActionNode actionNode = new ActionNode(null, m_InitialViewKey, false, false, false, true, false, false, false);

			if (m_Views.ContainsKey(m_InitialViewKey))
			{
				StartCoroutine(DisplayView(actionNode, null, null));
			}
		}
		else
		{
			Debug.LogError("Cannot launch flow. m_InitialViewKey is null/empty. Was Initialize() called?");
		}
	}

	/**
	* Starts loading at a given initial view
	* In case of a scene-based flow, loads the corresponding scene
	* @param initialViewKey: key of the view to load first
	*/
	public void Launch(string path, string initialViewKey, bool useLoading = true)
	{
		Initialize(path, initialViewKey);

		ActionNode actionNode = new ActionNode(null, initialViewKey, useLoading, false, false, true, false, false, false);

		if (m_Views.ContainsKey(initialViewKey))
		{
			StartCoroutine(DisplayView(actionNode, null, null));
		}
	}

	public void LaunchFromScene(Scene scene, bool useLoading = true)
	{
		// Build index 0 relies on Initialize having set m_InitialViewKey beforehand.
		if (scene.buildIndex == 0)
		{
			Launch();
		}
		else
		{
			string key = GetViewKeyForSceneName(m_Views.Values, scene.name);
			// Unity cannot unload the last loaded scene, so an empty scene is created to take its
			// place until the flow has launched. The completed handlers run in the order they are
			// added.
			Scene temp = SceneManager.CreateScene(typeof(FlowManager).Name);
			AsyncOperation unload = SceneManager.UnloadSceneAsync(scene);

			unload.completed += (AsyncOperation x) =>
			{
				Launch(null, key, useLoading);
			};
			
			unload.completed += (AsyncOperation x) =>
			{
				SceneManager.UnloadSceneAsync(temp);
			};
			
			unload.completed += (AsyncOperation x) =>
			{
				Resources.UnloadUnusedAssets();
			};
		}
	}

	/**
	* Starts loading at a given initial view with a given action for this initial view
	* @param initialViewKey: key of the view to load first
	* @param actionOnLoaded: key of the actionNode to launch when view finished loading
	*/
	public void LaunchWithAction(string path, string initialViewKey, bool useLoading = true, bool clearViews = false, OnViewDisplayed onViewDisplayed = null, string actionOnLoaded = "", Dictionary<string, object> actionParameters = null)
	{
		sFlowManagerXMLData data = Load(path);
		m_Views = data.views;
		m_FlowActions = data.flowActions;
		m_IsTriggeringAction = false;
		m_IsLoading = false;
		m_OnFinishLauching = onViewDisplayed;
		m_ActionOnLaunch = actionOnLoaded;
		m_ActionParamOnLaunch = actionParameters;

		if (clearViews)
		{
			// Peek returns null once the stack is empty, which ends the loop.
			while (m_ViewStack.Peek() != null)
			{
				PopView();
			}

			m_ViewStack.Clear();
			m_OverlayStack.Clear();

			if (m_OverlayInstance != null)
			{
				m_OverlayInstance.SetActiveRecursivelyPre4(false);
			}
		}
		
		ActionNode actionNode = new ActionNode(null, initialViewKey, useLoading, false, false, true, false, false, false);

		if (m_Views.ContainsKey(initialViewKey))
		{
			StartCoroutine(DisplayView(actionNode, null, OnFinishLaunching, m_CurrentLoadSceneMode));
		}
	}

	public bool IsViewOnTheStack(string view)
	{
		return (m_ViewStack.IndexOf(view) > -1);
	}

	public void OnFinishLaunching()
	{
		if (m_OnFinishLauching != null)
		{
			m_OnFinishLauching();
			m_OnFinishLauching = null;
		}

		if (!string.IsNullOrEmpty(m_ActionOnLaunch))
		{
			TriggerAction(m_ActionOnLaunch, m_ActionParamOnLaunch, null, LoadSceneMode.Additive);
		}

		m_ActionOnLaunch = string.Empty;
		m_ActionParamOnLaunch = null;
	}

	/**
	* Triggers an action to switch to a given view
	* Triggering an action can also :
	* Unstack the current popup and show the given view back
	* Add a popup
	* Close the current view
	* Go back to a previous view in the stack
	* @param actionKey: key of the action to trigger
	* @param parameters: flow parameters
	* @param onViewDisplayed: called once the target view is displayed
	* @param loadingMode: scene loading mode used for the target view
	*/
	public bool TriggerAction(string actionKey, Dictionary<string, object> parameters = null, OnViewDisplayed onViewDisplayed = null, LoadSceneMode loadingMode = LoadSceneMode.Additive)
	{
		bool result = false;
		string message = "Can't trigger the action " + actionKey;

		if (!IsBusy)
		{
			m_IsTriggeringAction = true;

			if (CurrentViewNode != null)
			{
				ActionNode actionNode = CurrentViewNode.GetAction(actionKey);

				if (actionNode == null && m_FlowActions.ContainsKey(actionKey))
				{
					actionNode = m_FlowActions[actionKey];
				}

				if (actionNode != null)
				{
					LastUsedActionKey = actionNode.Key;

					if ((string.IsNullOrEmpty(actionNode.View) || m_Views.ContainsKey(actionNode.View)))
					{
						Dictionary<string, object> actionParameters = null;

						if (parameters != null)
						{
							// Copied so the caller's dictionary is not modified. Caller values
							// take precedence over the action node's parameters because
							// AddParameter keeps the first value.
							actionParameters = new Dictionary<string, object>(parameters);
						}
						else
						{
							actionParameters = new Dictionary<string, object>();
						}

						foreach (KeyValuePair<string, object> pair in actionNode.Parameters)
						{
							AddParameter(actionParameters, pair.Key, pair.Value);
						}

						// The current view can veto the action by returning false.
						if (CurrentView == null || CurrentView != null && CurrentView.OnTriggerAction(actionKey, actionParameters))
						{
							if (m_IsIgnoringTouches)
							{
								// Touches are turned back on only in OnLoadingSequenceCompleted,
								// so they stay off until the target view reports it is open or
								// focused.
								TouchManager.Instance.IsHandlingTouches = false;
							}

							m_CurrentActionNode = actionNode;
							m_CurrentLoadSceneMode = loadingMode;
							m_CurrentOnViewDisplayedDelegate = onViewDisplayed;

							bool bDisplayView = true;
							// Views are closed first (and the display deferred) when the target is
							// already stacked, the stack holds at most one view, or the action is
							// a popup, a plain pop, or an unstack.
							if (m_ViewStack.IndexOf(actionNode.View) >= 0 || m_ViewStack.Count <= 1 || actionNode.Popup || (actionNode.View == null) || actionNode.UnstackAllPopup || actionNode.UnstackPreviousPopup)
							{
								List<View> currentViews = new List<View>();
								foreach (View view in m_ViewStack)
								{
									if ((actionNode.View == null) || (view.Key != actionNode.View) || actionNode.Reload)
									{
										if (IsViewWillUnload(view, actionNode))
										{
											currentViews.Add(view);
										}
									}
								}

								if (currentViews.Count > 0)
								{
									// DisplayView for the stored action is started from
									// OnViewClosedOrFocusLost once that method has been called
									// this many times.
									m_NbClosingViews = currentViews.Count;
									
									foreach (View view in currentViews)
									{
                                        view.CloseView(actionParameters);
									}

									bDisplayView = false;
								}
								else if (!string.IsNullOrEmpty(actionNode.View) && m_ViewStack.Peek().Key != actionNode.View)
								{
									m_NbClosingViews = 1;
									m_ViewStack.Peek().LoseFocus(actionParameters);
									bDisplayView = false;
								}
							}

							if (bDisplayView)
							{
								this.StartCoroutine(DisplayView(actionNode, actionParameters, onViewDisplayed, m_CurrentLoadSceneMode));
							}

							result = true;
						}
						else
						{
							message += " as the current view " + actionNode.View + " canceled it in the virtual function OnTriggerAction";
						}
					}
					else
					{
						message += " as the view " + actionNode.View + " isn't defined";
					}
				}// since action can't be found -> means either it doesn't exist for current view or it hasn't been registered somewhere..
				else
				{
					message += " as it isn't defined in the view " + CurrentViewNode.Key;
				}
			}
			else
			{
				message += " as the current view is null";
			}

			// If there is no view displayed, this will prevent from blocking the flow from having a new view being displayed
			m_IsTriggeringAction = false;
		}

		if (!result)
		{
			Debug.Log(message);
		}

		return result;
	}

	public void OnViewClosedOrFocusLost(Dictionary<string, object> parameters)
	{
		// The display starts on the call that brings the count to zero or below, using the action,
		// delegate and load mode saved by TriggerAction.
		if (--m_NbClosingViews <= 0)
		{
			StartCoroutine(DisplayView(m_CurrentActionNode, parameters, m_CurrentOnViewDisplayedDelegate, m_CurrentLoadSceneMode));
		}
	}

	public void OnViewOpenedOrFocusGained()
	{
		if (--m_NbOpeningViews <= 0)
		{
			OnLoadingSequenceCompleted(m_CurrentOnViewDisplayedDelegate);
		}
	}

	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	public void ExitToHomeScreen()
	{
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject appActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		// This sends the activity to the background without finishing it.
		appActivity.Call<bool>("moveTaskToBack", true);
	}

	public void OnOrientationChange(string message)
	{
		if (m_OnOrientationChanged != null)
		{
			ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;

			// Any message other than "PORTRAIT" is treated as LandscapeLeft.
			if (message.Equals("PORTRAIT"))
			{
				orientation = ScreenOrientation.Portrait;
			}

			m_OnOrientationChanged(orientation);
		}
	}

	/**
	* Reads a node to get back an "ActionNode" out of it
	*/
	protected static ActionNode ReadActionNodeFromXml(SecurityElement action)
	{
		string key = action.Attribute("key");
		string view = action.Attribute("view");

		bool loading = false;
		bool popup = false;
		bool reload = false;
		// Reposition and overlay default to true when their attributes are absent.
		bool reposition = true;
		bool overlay = true;
		bool unstackAllPopup = false;
		bool unstackPreviousPopup = false;

		if (action.Attribute("loading") != null)
		{
			loading = bool.Parse(action.Attribute("loading"));
		}

		if (action.Attribute("popup") != null)
		{
			popup = bool.Parse(action.Attribute("popup"));

			// The unstack flags are read only when a popup attribute is present. UnstackAllPopup
			// takes precedence over UnstackPreviousPopup.
			if (action.Attribute("unstackAllPopup") != null)
			{
				unstackAllPopup = bool.Parse(action.Attribute("unstackAllPopup"));
			}
			else if (action.Attribute("unstackPreviousPopup") != null)
			{
				unstackPreviousPopup = bool.Parse(action.Attribute("unstackPreviousPopup"));
			}
		}
		
		if (action.Attribute("reload") != null)
		{
			reload = bool.Parse(action.Attribute("reload"));
		}

		if (action.Attribute("reposition") != null)
		{
			reposition = bool.Parse(action.Attribute("reposition"));
		}

		if (action.Attribute("overlay") != null)
		{
			overlay = bool.Parse(action.Attribute("overlay"));
		}

		ActionNode actionNode = new ActionNode(key, view, loading, popup, reload, reposition, overlay, unstackAllPopup, unstackPreviousPopup);
		ArrayList parameters = action.GetElementsByTagName("parameter");

		if (parameters != null)
		{
			foreach (SecurityElement parameter in parameters)
			{
				actionNode.AddParameter(parameter.Attribute("key"), parameter.ParameterValue());
			}
		}

		return actionNode;
	}

	/**
	* Displays a given view, it is based on an action node that will trigger it.
	* This action node will tell if the view needs to pop a view before.
	* Popping is useful to close a popup, or to go back to a previously open view
	* @param actionNode: the action node that triggers the display of a view
	*/
	protected IEnumerator DisplayView(ActionNode actionNode, Dictionary<string, object> parameters, OnViewDisplayed onViewDisplayed, LoadSceneMode loadingMode = LoadSceneMode.Additive)
	{
		// A request made while another display is loading is dropped, not queued.
		if (!m_IsLoading)
		{
			bool isViewWillBeLoaded = false;
			bool isViewWillGainFocus = false;
			m_IsLoading = true;
			m_CurrentOnViewDisplayedDelegate = onViewDisplayed;

			bool isDestroyNow = actionNode.Loading;
			string actionNodeView = actionNode.View;
			ViewNode viewNode = null;

			if (!string.IsNullOrEmpty(actionNodeView))
			{
				viewNode = m_Views[actionNodeView];
			}

			if (CurrentViewNode != null)
			{
				LastActiveViewKey = CurrentViewNode.Key;
			}
			
			if (actionNode.Loading)
			{
				ShowLoading(OnLoadingScreenShown, parameters);

				while (m_LoadingScreen != null && m_LoadingScreen.IsBusy)
				{
					yield return null;
				}
			}

			// If popping leaves fewer views than this, the surviving top view regains focus
			// instead of being reloaded.
			int nbViewsBeforePopping = m_ViewStack.Count;
			
			// handles the close of an existing view first (first instance when we close the popup to go back to a previous view)
			if (viewNode == null)
			{
				PopView(false);

				RefreshOverlay(actionNode, viewNode);
			}
			else if (CurrentView != null)
			{
				// Search for the closest view that subject to this instance
				int newViewIndex = -1;
				for (int i = 0; i < m_ViewStack.Count && newViewIndex < 0; ++i)
				{
					if (m_ViewStack[i].Key == actionNodeView)
					{
						newViewIndex = i;
					}
				}

				// Pop the extra views out
				for (int i = m_ViewStack.Count - 1; i > newViewIndex && newViewIndex >= 0; --i)
				{
					PopView(isDestroyNow);
				}

				// Destroy the old instance of view
				if (CurrentView != null && CurrentView.Key == actionNodeView && actionNode.Reload)
				{
					PopView(isDestroyNow);
				}
				// not the same view in the action node -> means the current view should be removed from the screen, and replaced
				// it can also be a popup (to be added to the previous view) or a transition : pop the current view, show the new one
				else if (CurrentView != null && CurrentView.Key != actionNodeView)
				{
					if (actionNode.Popup)
					{
						bool isPopped = false;

						if (actionNode.UnstackAllPopup)
						{
							while (m_ViewStack.Count > 1 && m_ViewStack.Peek() != null)
							{
								isPopped = true;
								PopView(isDestroyNow);
							}
						}
						else if (actionNode.UnstackPreviousPopup)
						{
							if (m_ViewStack.Count > 1 && m_ViewStack.Peek() != null)
							{
								isPopped = true;
								PopView(isDestroyNow);
							}
						}
						
						if (isPopped)
						{
							RefreshOverlay(actionNode, viewNode);
						}
					}
					else
					{
						while (m_ViewStack.Peek() != null)
						{
							PopView(isDestroyNow);
						}
					}
				}

				// With a loading screen up, the old views are gone before the new scene loads. The
				// unload is awaited so their assets can be released first.
				if (isDestroyNow)
				{
					RefreshOverlay(actionNode, viewNode);

					System.GC.Collect();
					AsyncOperation async = Resources.UnloadUnusedAssets();
					yield return async;
					System.GC.WaitForPendingFinalizers();
				}
			}

			if (nbViewsBeforePopping > m_ViewStack.Count)
			{
				isViewWillGainFocus = true;
			}

			// handles the creation of a view afterwards
			if (viewNode != null && (m_ViewStack.Peek() == null || actionNodeView != m_ViewStack.Peek().Key || actionNode.Reload) )
			{
                // The very first view without a loading screen loads synchronously. Unity
                // completes LoadScene on the next frame, hence the single yield.
                if (m_ViewStack.Count == 0 && !actionNode.Loading)
                {
					SceneManager.LoadScene(viewNode.Name, loadingMode);
					yield return null;
				}
                else
                {
					AsyncOperation preOp = SceneManager.LoadSceneAsync(viewNode.Name, loadingMode);
					while (!preOp.isDone)
					{
						yield return null;
					}
				}

				isViewWillBeLoaded = true;

				// find the view of the loaded scene by its GameObject name
				View view = null;
				View[] views = FindObjectsOfType(typeof(View)) as View[];

				foreach (View v in views)
				{
					// The view is the object whose GameObject name equals the scene name and that
					// is not already stacked, so a reload picks the new instance. If several
					// match, the last one found wins.
					if (!m_ViewStack.Contains(v) && v.name == viewNode.Name)
					{
						view = v;
					}
				}

				if (view != null)
				{
					view.Key = viewNode.Key;
					
					while (view.IsLoading)
					{
						yield return null;
					}

					// reset the depth of the view if necessary (at the moment it's pushed in the stack gives its layer (or depth for old Unity3D versions)
					if (actionNode.Reposition)
					{
						// The stack count is read before the push. With the defaults, a popup
						// pushed onto two views gets z = -3 + 2 * -1 = -5, which is closer to the
						// camera than earlier popups.
						view.transform.localPosition = new Vector3(0.0f, 0.0f, actionNode.Popup ? m_PopupDepth + m_ViewStack.Count * m_PopupDepthOffset : 0.0f);
					}
					
					m_ViewStack.Push(view);
					// m_OverlayStack gets one entry per pushed view, and PopView pops both
					// together, so the two must stay the same length.
					m_OverlayStack.Push(actionNode.Popup && actionNode.Overlay);
				}
				else
				{
					Debug.Log("Couldn't find the GameObject " + viewNode.Name + ", make sure the view name matches the GameObject name in the Unity scene");
				}
			}

			// Destroy the old instance of view for loaded scenes
			DestroyViewToPop();

			// Without a loading screen, the overlay and the asset cleanup wait until the new view
			// is in place and the deferred views are destroyed.
			if (!isDestroyNow)
			{
				RefreshOverlay(actionNode, viewNode);

				Resources.UnloadUnusedAssets();
			}

			m_IsLoading = false;

			// Triggering is done when views are loaded
			m_IsTriggeringAction = false;
			
			// only notify the view if it's the one targeted by the action
			if (m_ViewStack.Peek() != null)
			{
				// Only the view targeted by the action, or any top view for a plain pop, is
				// notified.
				if (string.IsNullOrEmpty(actionNodeView) || actionNodeView == m_ViewStack.Peek().Key)
				{
					Dictionary<string, object> newParameters = new Dictionary<string, object>();
					// AddParameter keeps the first value for a key, so FROM wins over everything
					// after it. Caller parameters then take precedence over those of the view
					// node.
					newParameters.Add("FROM", LastActiveViewKey);

					if (parameters != null)
					{
						foreach (KeyValuePair<string, object> pair in parameters)
						{
							AddParameter(newParameters, pair.Key, pair.Value);
						}
					}

					foreach (KeyValuePair<string, object> pair in CurrentViewNode.Parameters)
					{
						AddParameter(newParameters, pair.Key, pair.Value);
					}

					if (isViewWillBeLoaded)
					{
						m_ViewStack.Peek().OnViewLoaded(newParameters);
					
						if (actionNode.Loading)
						{
							yield return StartCoroutine(HideLoadingScreen());
						}

						// The counter is raised before OpenView so that a callback to
						// OnViewOpenedOrFocusGained made during the call already sees it.
						++m_NbOpeningViews;
						m_ViewStack.Peek().OpenView(newParameters);						
					}
					else if (isViewWillGainFocus)
					{
						if (actionNode.Loading)
						{
							yield return StartCoroutine(HideLoadingScreen());
						}

						++m_NbOpeningViews;
						m_ViewStack.Peek().GainFocus(newParameters);
					}
					else
					{
						if (actionNode.Loading)
						{
							yield return StartCoroutine(HideLoadingScreen());
						}

						m_ViewStack.Peek().HandleAction(actionNode.Key, newParameters);
						// HandleAction has no opening callback, so the sequence is completed
						// directly.
						OnLoadingSequenceCompleted(onViewDisplayed);
					}

					NotifyObservers(newParameters);

					yield break;
				}
			}

			if (actionNode.Loading)
			{
				yield return StartCoroutine(HideLoadingScreen());
			}
		}
	}

	protected IEnumerator HideLoadingScreen()
	{
		bool destroyOnLoad = m_LoadingScreen != null && m_LoadingScreen.DestroyOnHidden;

		HideLoading(OnLoadingScreenHidden);

		while (m_LoadingScreen != null && m_LoadingScreen.IsBusy)
		{
			yield return null;
		}

		if (destroyOnLoad)
		{
			// Setting the loading screen instance to null, force instanciation on next time with the possibility to use another prefab
			m_LoadingScreen = null;

			yield return Resources.UnloadUnusedAssets();
		}
	}

	/**
	* Removes the current view to go back to a previous one in the stack
	* By default this function destroys the view, it can be deferred by using the flag
	* In this case the views just descend to a historic parent
	*/
	protected void PopView(bool destroyNow = true)
	{
		// PopView with destroyNow false only moves the view to m_ViewToPopStack. Its scene is
		// unloaded later by DestroyViewToPop, after the replacement has loaded.
		View view = m_ViewStack.Pop();
		m_OverlayStack.Pop();

		if (destroyNow)
		{
			view.gameObject.SetActiveRecursivelyPre4(false);
			
			// The scene is unloaded by the view's GameObject name, which relies on that name
			// matching the scene name.
			SceneManager.UnloadSceneAsync(view.name);
		}
		else
		{
			m_ViewToPopStack.Add(view);
		}
	}

	/**
	* Destroy the view references after the destructor of the view is called
	*/
	protected void DestroyViewToPop()
	{
		for (int i = m_ViewToPopStack.Count - 1; i >= 0; --i)
		{
			View view = m_ViewToPopStack.Pop();

			view.gameObject.SetActiveRecursivelyPre4(false);

			SceneManager.UnloadSceneAsync(view.name);			
		}
	}

	/**
	* Shows loading widget
	*/
	protected void ShowLoading(System.Action show = null, Dictionary<string, object> flowParameters = null)
	{
		if (m_LoadingScreen == null && m_LoadingPrefab != null)
		{
			m_LoadingScreen = Instantiate(m_LoadingPrefab) as LoadingScreen;
			m_LoadingScreen.transform.parent = this.transform;
			m_LoadingScreen.transform.localPosition = new Vector3(0.0f, 0.0f, m_LoadingDepth);
			
		}

		if (m_LoadingScreen != null)
		{
			// Set again for an existing instance because a later Load may have changed
			// m_LoadingDepth.
			m_LoadingScreen.transform.localPosition = new Vector3(0.0f, 0.0f, m_LoadingDepth);
			m_LoadingScreen.Show(show, flowParameters);
		}
	}


	/**
	* Hides loading widget
	*/
	protected void HideLoading(System.Action hide = null)
	{
		if (m_LoadingScreen != null)
		{
			m_LoadingScreen.Hide(hide);
		}
	}
    
	/**
	* Refreshes the overlay, depending on the current view and its properties
	*/
	protected void RefreshOverlay(ActionNode actionNode, ViewNode viewNode)
	{
		float depth = m_OverlayDepth;
		
		if (CurrentView != null && viewNode != null && (m_OverlayOffset.HasValue || viewNode.OverlayOffset.HasValue))
		{
			// A view-node offset takes precedence over the global one. Min keeps the overlay no
			// further back than m_OverlayDepth. For example, a popup at z -5 with offset 1 gives
			// min(-4, -2.9) = -4, just behind the popup.
			depth = Mathf.Min(CurrentView.transform.localPosition.z + (viewNode.OverlayOffset.HasValue ? viewNode.OverlayOffset.Value : m_OverlayOffset.Value), m_OverlayDepth);
		}
		else if (CurrentView != null && m_OverlayOffset.HasValue)
		{
			depth = Mathf.Min(CurrentView.transform.localPosition.z + m_OverlayOffset.Value, m_OverlayDepth);
		}

		m_OverlayInstance = RefreshWidget(actionNode, m_OverlayInstance, m_OverlayPrefab, depth, m_OverlayStack);
	}

	/**
	* Refreshes a widget (loading screen or overlay) by displaying it if necessary, or hiding it
	*/
	protected GameObject RefreshWidget(ActionNode actionNode, GameObject instance, GameObject prefab, float depth, Stack stack)
	{
		bool showWidget = false;

		// The overlay stays visible while any stacked view was pushed as a popup with an overlay.
		foreach (bool show in stack)
		{
			if (show)
			{
				showWidget = true;
			}
		}

		if (showWidget || (actionNode.Overlay && actionNode.Popup))
		{
			if (instance == null && prefab != null)
			{
				instance = Instantiate(prefab) as GameObject;
				instance.transform.parent = this.transform;
			}

			if (instance != null)
			{
				instance.transform.localPosition = new Vector3(0.0f, 0.0f, depth);
				instance.SetActiveRecursivelyPre4(true);
			}
		}
		else if (instance != null)
		{
			instance.SetActiveRecursivelyPre4(false);
		}

		return instance;
	}

	/**
	* Builds a parameter value from an XML node (based on the types that the flow manager is able to handle)
	*/
	protected static object GetParameterValue(SecurityElement parameter)
	{
		// An unknown type yields null, and unparsable text throws from Parse.
		object value = null;

		string type = parameter.Attribute("type");

		if (type == "string")
		{
			value = parameter.Text;
		}
		else if (type == "bool")
		{
			value = bool.Parse(parameter.Text);
		}
		else if (type == "float")
		{
			value = float.Parse(parameter.Text);
		}
		else if (type == "int")
		{
			value = int.Parse(parameter.Text);
		}

		return value;
	}

	/**
	* Adds a parameter to the parameters dictionary to trigger a view
	* Fails in case it already exists
	*/
	protected void AddParameter(Dictionary<string, object> parameters, string key, object newValue)
	{
		// The first value for a key is kept, and later values are only logged.
		if (!parameters.ContainsKey(key))
		{
			parameters.Add(key, newValue);
		}
		else
		{
			Debug.Log("Tried to add the parameter " + key + " twice with the values \"" + parameters[key] + "\" and \"" + newValue + "\"");
		}
	}

	/**
	* Called when all loadings are finished (in the target scene)
	*/
	private void OnLoadingSequenceCompleted(OnViewDisplayed viewDisplayedDelegate = null)
	{
		if (viewDisplayedDelegate != null)
		{
			viewDisplayedDelegate();
		}

		if (m_IsIgnoringTouches)
		{
			TouchManager.Instance.IsHandlingTouches = true;
		}
	}

	/**
	* Indicates if the stack will require to unload the view
	*/
	private bool IsViewWillUnload(View view, ActionNode action)
	{
		int indexForView = m_ViewStack.IndexOf(action.View);
		// Reading the terms in order: a non-popup action with a target view unloads every view,
		// and one without a target unloads only the top view. The top view also unloads when the
		// action has no view or unstacks the previous popup. UnstackAllPopup unloads everything
		// above index 0, a reload unloads the view with the same key, and any view stacked above
		// an existing copy of the target unloads too.
		return !(action.Popup || string.IsNullOrEmpty(action.View) && m_ViewStack.Peek() != view) ||
				(m_ViewStack.Peek() == view && (string.IsNullOrEmpty(action.View) || action.UnstackPreviousPopup)) ||
				(action.UnstackAllPopup && m_ViewStack.IndexOf(view) > 0) ||
				(action.Reload && view.Key == action.View) ||
				(indexForView >= 0 && indexForView < m_ViewStack.IndexOf(view));
	}

	/**
	* Called on Android back button pressed
	*/
	[System.Diagnostics.Conditional("UNITY_ANDROID")]
	private void OnAndroidBackButton()
	{
		if (CurrentViewNode != null && TouchManager.Instance.IsHandlingTouches)
		{
			if (CurrentViewNode.ExitsOnBack)
			{
				ExitToHomeScreen();
			}
			else if (!string.IsNullOrEmpty(CurrentViewNode.DefaultAction))
			{
				TriggerAction(CurrentViewNode.DefaultAction);
			}
			else
			{
                OnBackButtonPressed();
            }
		}
	}

	[System.Diagnostics.Conditional("UNITY_TVOS")]
	private void OnAppleTVBackButton()
	{
		if (CurrentViewNode != null && !string.IsNullOrEmpty(CurrentViewNode.DefaultAction))
		{
			TriggerAction(CurrentViewNode.DefaultAction);
		}
	}

	private static string GetViewKeyForSceneName(IEnumerable<ViewNode> nodes, string name)
	{
		string viewKey = null;

		if (nodes != null)
		{
			foreach (ViewNode node in nodes)
			{
				if (node != null && node.Name == name)
				{
					viewKey = node.Key;
					break;
				}
			}
		}

		return viewKey;
	}
  

	/**
	* A view stack mostly pushes and pops view
	*/
	protected class ViewStack : List<View>
	{
		public ViewStack()
		{ }

		public void Push(View view)
		{
			this.Add(view);
		}

		public View Pop()
		{
			View view = null;

			// Returns null on an empty stack instead of throwing, unlike System.Collections.Stack.
			if (this.Count > 0)
			{
				view = this[this.Count - 1];
				this.RemoveAt(this.Count - 1);
			}

			return view;
		}

		public View Peek()
		{
			View view = null;

			if (this.Count > 0)
			{
				view = this[this.Count - 1];
			}

			return view;
		}

		public int IndexOf(string viewKey)
		{
			for (int i = 0 ; i < this.Count ; ++i)
			{
				if (this[i].Key == viewKey)
				{
					return i;
				}
			}

			return -1;
		}
	}

	public bool IsLoading
	{
		get { return m_IsLoading; }
		set { m_IsLoading = value; }
	}

}

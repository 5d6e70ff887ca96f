/*
 * Runs the race gate's start lights, per-player lap counters, lap banners and finish-line
 * particles. Init caches the light meshes and a table of colour actions, then resets the lights to
 * black. Each TriggerNextLights call then moves one step along a fixed sequence that ends at all
 * green. EnableBannerVisuals starts a one-second timer, ticked in Update, that keeps polling both
 * trains' distances until each player's banner is shown. PlayFinishLineParticles swaps the shown
 * banners for particles, and Cleanup destroys the cached meshes and returns the gate to its
 * uninitialised NONE state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class RaceGate : MonoBehaviour {
	/// <summary>
	/// NONE is both the value before Init (and after Cleanup) and the end marker after ALL_GREEN.
	/// </summary>
	protected enum eLightState {
		NONE,
		ALL_BLACK,
		OUTER_RED,
		INNER_RED,
		CENTER_RED,
		ALL_GREEN,
	}

	private static readonly Color32 BLACK_COLOR 	= Color.white;
	private static readonly Color32 RED_COLOR 		= Color.red;
	private static readonly Color32 GREEN_COLOR 	= Color.green;

	private const float ENABLE_RACE_BANNER_FREQUENCY = 1.0f;

	/// <summary>
	/// TotalDistance a train must reach before its lap banner is switched on.
	/// </summary>
	private const float DISTANCE_THRESHOLD = 150.0f;

	[SerializeField] protected MeshFilter m_LeftOuterLight;
	[SerializeField] protected MeshFilter m_LeftInnerLight;
	[SerializeField] protected MeshFilter m_CenterLight;
	[SerializeField] protected MeshFilter m_RightInnerLight;
	[SerializeField] protected MeshFilter m_RightOuterLight;
	[SerializeField] protected ParticleSystem m_FinishLineParticles;

	[SerializeField] protected AlriLix m_PlayerOneLapNumberSprite;
	[SerializeField] protected AlriLix m_PlayerTwoLapNumberSprite;

	[SerializeField] protected Transform m_PlayerOneBannerVisualContainer;
	[SerializeField] protected Transform m_PlayerTwoBannerVisualContainer;

	[SerializeField] protected Transform m_PlayerOneRacingFlag;
	[SerializeField] protected Transform m_PlayerTwoRacingFlag;

	private Mesh m_CenterMesh;
	/// <summary>
	/// Starts at NONE as the enum default, which Init treats as the sign that setup has not run
	/// yet.
	/// </summary>
	private eLightState m_CurrentState;

	private Dictionary<eLightState, Action> m_LightStatesToAction;
	/// <summary>
	/// Each state maps to the one after it; ALL_GREEN leads to NONE, which TriggerNextLights treats
	/// as the end of the sequence.
	/// </summary>
	private static readonly Dictionary<eLightState, eLightState> LIGHT_STATES_TRANSITIONS = new Dictionary<eLightState, eLightState> {
		{ eLightState.NONE, 		eLightState.ALL_BLACK },
		{ eLightState.ALL_BLACK, 	eLightState.OUTER_RED },
		{ eLightState.OUTER_RED, 	eLightState.INNER_RED },
		{ eLightState.INNER_RED, 	eLightState.CENTER_RED },
		{ eLightState.CENTER_RED,	eLightState.ALL_GREEN },
		{ eLightState.ALL_GREEN, 	eLightState.NONE },
	};

	/// <summary>
	/// Keys are laps left and values are sprite names one lower, so lapsLeft 3 shows sprite "2";
	/// only 2 to 4 are covered.
	/// </summary>
	private static readonly Dictionary<int, string> LAPS_LEFT_TO_SPRITE_NAME = new Dictionary<int, string> {
		{2, "1" },
		{3, "2" },
		{4, "3" },

	};

	/// <summary>
	/// Reused by every SetColor call so that a new list is not allocated on each recolour.
	/// </summary>
	private List<Color> m_CachedColorList					= new List<Color>();
	private List<Mesh>	m_InnerMeshes						= new List<Mesh>();
	private List<Mesh> 	m_OuterMeshes						= new List<Mesh>();

    /// <summary>
    /// Rechecks the banner distances once per period; it only advances when Update ticks it.
    /// </summary>
    private Timer m_EnableLapBannerTimer                    = new Timer(ENABLE_RACE_BANNER_FREQUENCY);

    #region Monobehaviour Functions
    void Update() {

        // Cleanup sets the timer to null, so Update has to check for it.
        if (m_EnableLapBannerTimer != null) {
            m_EnableLapBannerTimer.Update();
        }
    }
    #endregion

    #region Functions
    public void Init() {
		// Setup runs only while the state is NONE, so a second Init call neither rebuilds the
		// table nor adds the meshes to the lists again.
		if(m_CurrentState == eLightState.NONE) {
			m_LightStatesToAction = new Dictionary<eLightState, Action> {
				{ eLightState.ALL_BLACK,  	() => { SetColor(m_OuterMeshes,BLACK_COLOR); SetColor(m_InnerMeshes,BLACK_COLOR); SetColor(m_CenterMesh,BLACK_COLOR); }},
				{ eLightState.OUTER_RED, 	() => { SetColor(m_OuterMeshes,RED_COLOR); }},
				{ eLightState.INNER_RED, 	() => { SetColor(m_InnerMeshes,RED_COLOR); }},
				{ eLightState.CENTER_RED,	() => { SetColor(m_CenterMesh,RED_COLOR); }},
				{ eLightState.ALL_GREEN, 	() => { SetColor(m_OuterMeshes,GREEN_COLOR); SetColor(m_InnerMeshes,GREEN_COLOR); SetColor(m_CenterMesh,GREEN_COLOR); }},
			};

			// MeshFilter.mesh hands back a mesh instance owned by this object, which is why
			// Cleanup destroys these meshes.
			m_CenterMesh 			= m_CenterLight.mesh;
			m_InnerMeshes.Add			(m_LeftInnerLight.mesh);
			m_InnerMeshes.Add			(m_RightInnerLight.mesh);
			m_OuterMeshes.Add			(m_LeftOuterLight.mesh);
			m_OuterMeshes.Add			(m_RightOuterLight.mesh);

			// After setup the lights are black (ALL_BLACK), so the first TriggerNextLights turns
			// the outer pair red.
			Reset();
		}

		//These should be activated when the timer ends.
		m_PlayerOneBannerVisualContainer.gameObject.SetActive(false);
		m_PlayerTwoBannerVisualContainer.gameObject.SetActive(false);

		m_PlayerOneRacingFlag.gameObject.SetActive(false);
		m_PlayerTwoRacingFlag.gameObject.SetActive(false);
	}

	public void Reset() {
		SetState(eLightState.ALL_BLACK);
	}

	public void Cleanup() {
        // Tears down in the reverse order of Init: it drops the action table, destroys the mesh
        // instances, stops the banner timer and clears the state.
        if(m_LightStatesToAction != null) {
			m_LightStatesToAction.Clear();
			m_LightStatesToAction = null;
		}

		TryDestroyMesh(m_CenterMesh);
		if(m_InnerMeshes != null) {
			for (int i = 0; i < m_InnerMeshes.Count; i++) {
				TryDestroyMesh(m_InnerMeshes[i]);
			}
			m_InnerMeshes.Clear();
			m_InnerMeshes = null;
		}
		if(m_OuterMeshes != null) {
			for (int i = 0; i < m_OuterMeshes.Count; i++) {
				TryDestroyMesh(m_OuterMeshes[i]);
			}
			m_OuterMeshes.Clear();
			m_OuterMeshes = null;
		}

        if(m_EnableLapBannerTimer != null) {
            m_EnableLapBannerTimer.Stop();
            m_EnableLapBannerTimer = null;
        }

		// Going back to NONE makes the next Init run full setup again.
		m_CurrentState = eLightState.NONE;
    }

	public void TriggerNextLights() {
		// Example: after Reset, four calls step the lights through OUTER_RED, INNER_RED,
		// CENTER_RED and ALL_GREEN; a fifth call gets NONE and is ignored until Reset.
		eLightState nextState = GetNextState();
		if(nextState != eLightState.NONE) {
			SetState(nextState);
		}
	}

	public void PlayFinishLineParticles() {
		// Only acts while at least one banner is showing: it hides both banners and then starts
		// the particles.
		if(m_PlayerOneBannerVisualContainer.gameObject.activeSelf || m_PlayerTwoBannerVisualContainer.gameObject.activeSelf) {
			m_PlayerOneBannerVisualContainer.gameObject.SetActive(false);
			m_PlayerTwoBannerVisualContainer.gameObject.SetActive(false);

			m_FinishLineParticles.gameObject.SetActive(true);
			m_FinishLineParticles.Play();
		}
	}

	public void StopFinishLineParticles() {
		m_FinishLineParticles.Stop();
		m_FinishLineParticles.gameObject.SetActive(false);
	}

	public void SetLapVisuals(int player, int lapsLeft) {
		// With one lap or fewer left, the number is hidden and the racing flag is shown; any
		// player value other than 1 goes to player two here.
		if(lapsLeft <= 1) {
			if(player == 1) {
				m_PlayerOneLapNumberSprite.gameObject.SetActive(false);
				m_PlayerOneRacingFlag.gameObject.SetActive(true);
			} else {
				m_PlayerTwoLapNumberSprite.gameObject.SetActive(false);
				m_PlayerTwoRacingFlag.gameObject.SetActive(true);
			}
			return;
		}

		// Lap counts not in the table, such as 5 or more, leave the sprite unchanged.
		if (!LAPS_LEFT_TO_SPRITE_NAME.ContainsKey(lapsLeft)) {
			return;
		}

		// In this branch, player values other than 1 and 2 do nothing.
		switch(player) {
		case 1:
			m_PlayerOneLapNumberSprite.SwitchSprite(LAPS_LEFT_TO_SPRITE_NAME[lapsLeft]);
			break;
		case 2:
			m_PlayerTwoLapNumberSprite.SwitchSprite(LAPS_LEFT_TO_SPRITE_NAME[lapsLeft]);
			break;
		}


	}

	public void EnableBannerVisuals() {
		// The callback reads both trains' TotalDistance each time the timer ends; a banner that
		// has been switched on is never switched off here.
		m_EnableLapBannerTimer.Start();

		m_EnableLapBannerTimer.m_OnDone = () => {

            float distanceToLeftFinishLine = GameSceneServices.Instance.RaceController.TrainControllerLeft.TotalDistance;
            bool isLeftOutOfView = distanceToLeftFinishLine >= DISTANCE_THRESHOLD;
            if (isLeftOutOfView) {
                m_PlayerOneBannerVisualContainer.gameObject.SetActive(true);
            }

            float distanceToRightFinishLine = GameSceneServices.Instance.RaceController.TrainControllerRight.TotalDistance;
            bool isRightOutOfView = distanceToRightFinishLine >= DISTANCE_THRESHOLD;
            if (isRightOutOfView) {
                m_PlayerTwoBannerVisualContainer.gameObject.SetActive(true);
            }
           

            // The timer restarts until both trains have reached the threshold. Example: left 200
            // and right 80 shows only banner one and waits; once right reaches 160, banner two
            // shows and polling stops.
            bool areBothVisible = isLeftOutOfView && isRightOutOfView;
            if (!areBothVisible) {
                m_EnableLapBannerTimer.Start();
            }
		};
	}

	/// <summary>
	/// The state is stored only when an action exists for it, so nothing changes before Init or
	/// after Cleanup, and NONE is never set through here.
	/// </summary>
	protected void SetState(eLightState state) {
		Action stateAction;
		if(m_LightStatesToAction != null &&
			m_LightStatesToAction.TryGetValue(state, out stateAction)) {
			stateAction();
			m_CurrentState = state;
		}
	}

	protected eLightState GetNextState() {
		eLightState nextState = eLightState.NONE;
		// If the key is missing, TryGetValue leaves NONE, which callers read as "no next state".
		LIGHT_STATES_TRANSITIONS.TryGetValue(m_CurrentState, out nextState);
		return nextState;
	}

	/// <summary>
	/// Gives every vertex the same colour, so the whole light mesh changes colour at once.
	/// </summary>
	protected void SetColor(Mesh mesh, Color color) {
		m_CachedColorList.Clear();
		for (int i = 0, count = mesh.vertexCount; i < count; i++) {
			m_CachedColorList.Add(color);
		}
		mesh.SetColors(m_CachedColorList);
	}

	protected void SetColor(List<Mesh> meshes, Color color) {
		for (int i = 0; i < meshes.Count; i++) {
			SetColor(meshes[i], color);
		}
	}

	private void TryDestroyMesh(Mesh mesh) {
		if (mesh != null) {
			Destroy(mesh);
		}
	}
    #endregion
}

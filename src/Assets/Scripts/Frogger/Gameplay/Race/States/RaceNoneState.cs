/*
 * Race state with no behaviour of its own, used as the NONE state that RaceContext.Init enters.
 */
using UnityEngine;

public class RaceNoneState : RaceBaseState {
}

/*
 * Adds no behaviour to TrackAttachedEventComponent; only its type differs.
 */
using UnityEngine;

public class StartTrackAttachedEventComponent : TrackAttachedEventComponent
{
}

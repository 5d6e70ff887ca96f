/*
 * Adds no behaviour to TeleportTrackAttachedEventComponent; only its type differs.
 */
using UnityEngine;

public class LoserTeleportTrackAttachedEventComponent : TeleportTrackAttachedEventComponent
{
}

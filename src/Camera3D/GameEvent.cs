/// <summary>
/// The events the game fires through GameEvents.
/// </summary>
public enum GameEvent
{
    OnZoomOut,
    OnZoomIn
}

/// <summary>
/// The game's event hub: whoever fires a GameEvent tells every listener of the hub, with the sender and the event's data.
/// </summary>
public static class GameEvents
{
    #region Delegates

    public delegate void GameEventHandler(GameEvent gameEvent, object sender, object data);

    #endregion

    #region Events

    public static event GameEventHandler OnGameEvent;

    #endregion

    #region Methods

    public static void Fire(GameEvent gameEvent, object sender, object data)
    {
        if (OnGameEvent != null)
        {
            OnGameEvent(gameEvent, sender, data);
        }
    }

    #endregion
}

/*
 * Adds empty Reset, OnPause and OnResume hooks for race services to override.
 */
using UnityEngine;

public abstract class GGTGameService : GGTService
{
    public virtual void Reset()
    {
    }

    public virtual void OnPause()
    {
    }

    public virtual void OnResume()
    {
    }
}

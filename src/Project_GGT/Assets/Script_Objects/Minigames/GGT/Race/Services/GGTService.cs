/*
 * Base component for services, with empty Init and CleanUp hooks to override.
 */
using UnityEngine;

public abstract class GGTService : MonoBehaviour
{
    public virtual void Init()
    {
    }

    public virtual void CleanUp()
    {
    }
}

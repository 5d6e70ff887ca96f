using UnityEngine;

/// <summary>
/// Root of a group of track props, loaded as one prefab by a PropGroupLoader.
/// </summary>
public class PropGroup : MonoBehaviour
{
}

/*
 * Exposes a stars prefab's container sprite so its material can be swapped.
 */
using UnityEngine;

public class MissionStarsContainer : MonoBehaviour
{
    [SerializeField] protected AlriLix m_StarsContainerSprite = null;

    public AlriLix StarsContainerSprite { get { return m_StarsContainerSprite; } }
}

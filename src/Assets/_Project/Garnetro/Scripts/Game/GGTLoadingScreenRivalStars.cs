using System;
using System.Collections.Generic;
using UnityEngine;

public class GGTLoadingScreenRivalStars : MonoBehaviour
{

    /// <summary>
    /// Each entry is a bit mask in which bit i shows star i. Level 3 uses 0000111 (stars 0 to 2),
    /// and level 4 uses 0011110 (stars 1 to 4).
    /// </summary>
    private static readonly int[] RIVAL_STAR_PATTERNS = new int[]
    {
        Convert.ToInt32("0000001", 2),
        Convert.ToInt32("0000110", 2),
        Convert.ToInt32("0000111", 2),
        Convert.ToInt32("0011110", 2),
        Convert.ToInt32("0011111", 2),
        Convert.ToInt32("1111110", 2),
        Convert.ToInt32("1111111", 2)
    };

    [SerializeField]
    private List<GameObject> m_RivalStars = new List<GameObject>();


    /// <summary>
    /// A level outside 1..7 changes nothing, including the object's active state.
    /// </summary>
    public void InitRivalStars(int rivalLevel)
    {
        // 7 rivals = displays starts level 1 to 7
        if (rivalLevel > 0 && rivalLevel <= 7)
        {
            gameObject.SetActive(true);

            for (int i = 0; i < m_RivalStars.Count; i++)
            {
                // Convert star pattern from int to binary
                // and use it to pick which star should be visible
                m_RivalStars[i].SetActive((RIVAL_STAR_PATTERNS[rivalLevel-1] & (1 << i)) != 0);
            }
        }
    }
}

/*
 * Empty MonoBehaviour with no members; attaching it adds no behavior.
 */
using UnityEngine;

public class TrainStatsOverrideGUI : MonoBehaviour
{
}

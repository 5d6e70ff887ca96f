using System;
using UnityEngine;

/// <summary>
/// Keeps a serialized field out of the inspector while it stays serialized.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LandanoHideInInspectorAttribute : PropertyAttribute
{
}

using System;
using UnityEngine;

/// <summary>
/// Shows a serialized field in the inspector without letting it be edited.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : PropertyAttribute
{
}

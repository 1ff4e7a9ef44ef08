using UnityEngine;

/// <summary>
/// Marks a field the inspector shows without letting it be edited.
/// </summary>
public class ShowOnlyAttribute : PropertyAttribute
{
}

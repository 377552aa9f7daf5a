using UnityEngine;

public static class TransformExtensions
{
	/// <summary>
	/// Depth-first search of every descendant for the first one named name; null when none.
	/// </summary>
	public static Transform FindInChildren(this Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindInChildren(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}

using UnityEngine;

// Helpers over the engine's objects.
public class UnityHelper
{
	// every renderer on the transform and under it on or off
	public static void set_renderer_recursively(Transform root, bool enabled)
	{
		if (root.renderer)
		{
			root.renderer.enabled = enabled;
		}
		foreach (Transform child in root)
		{
			set_renderer_recursively(child, enabled);
		}
	}
}

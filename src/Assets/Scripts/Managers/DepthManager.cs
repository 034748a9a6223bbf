using UnityEngine;

// The draw order of the UI layers: each layer is a render queue above the transparent geometry.
public class DepthManager
{
	public enum DepthValues
	{
		DEPTH_UI = 1,
		DEPTH_UI2 = 2,
		DEPTH_UI3 = 3,
		DEPTH_UI7 = 7,
		DEPTH_UI8 = 8,
		DEPTH_UI10 = 10
	}
	
	private const int TRANSPARENT_RENDER_QUEUE = 3000;
	
	public static void setup_render_queue(GameObject game_object, DepthValues depth)
	{
		if (game_object)
		{
			setup_render_queue(game_object.renderer, depth);
		}
	}
	
	public static void setup_render_queue(Renderer renderer, DepthValues depth)
	{
		if (renderer && renderer.material)
		{
			renderer.material.renderQueue = TRANSPARENT_RENDER_QUEUE + (int)depth;
		}
	}
}

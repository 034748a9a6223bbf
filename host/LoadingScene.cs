// The "Loading" scene: LoadingScreen with its hint text, its dots and the PersistantAndroidHelper prefab.
// It loads the scene named in "LoadingScreen::SceneToLoad", else "Bedroom" on the very first run, else "MainScreen".
using UnityEngine;

public static class LoadingScene
{
	public static void build()
	{
		GameObject camera = Build.obj("Main Camera", null, 0, 0, -10);
		camera.tag = "MainCamera";
		Build.add<Camera>(camera);

		GameObject helper = Build.obj("PersistantAndroidHelper");
		Build.add<PersistantAndroidHelper>(helper);
		Build.prefab(helper);

		GameObject loading = Build.obj("LoadingScreen");
		TextMesh hint = Build.text("HintText", loading);
		TextMesh dots = Build.text("LoadingDots", loading);
		Build.add<LoadingScreen>(loading,
			"m_initial_scene_to_load", "Bedroom",
			"m_default_scene_to_load", "MainScreen",
			"m_hint_text_mesh", hint,
			"m_hint_strings", new string[]
			{
				"Touch the screen and drag to move the claw, then let go to drop it.",
				"Grabs come back over time, even when you are not playing.",
				"Collect every prize of a set to finish it.",
			},
			"m_dotdotdot", dots,
			"dot_text", new string[] { ".", "..", "..." },
			"m_persistant_object_prefab", helper);
	}
}

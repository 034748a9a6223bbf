// The start's scene kit: plain helpers that create scene objects from the game's real classes,
// as the Unity editor's scene files would, with [SerializeField] values set by name.
using UnityEngine;

public static class Build
{
	// a new scene object, optionally under a parent, at a local position
	public static GameObject obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent)
		{
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// adds a component and sets its serialized fields: add<Main>(go, "m_scene_number", 0, ...)
	public static T add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.GetComponent<T>();
		if (!c)
		{
			c = go.AddComponent<T>();
		}
		set(c, fields);
		return c;
	}

	// sets serialized fields by name, in name/value pairs
	public static void set(object target, params object[] fields)
	{
		for (int i = 0; i + 1 < fields.Length; i += 2)
		{
			Host.Set(target, (string)fields[i], fields[i + 1]);
		}
	}

	// a visible text: a TextMesh with its renderer
	public static TextMesh text(string name, GameObject parent, string value = "")
	{
		GameObject go = obj(name, parent);
		TextMesh t = add<TextMesh>(go);
		add<MeshRenderer>(go);
		t.text = value;
		return t;
	}

	// a prefab: built like a scene object, then kept out of the scene
	public static GameObject prefab(GameObject root)
	{
		return Host.Prefab(root);
	}
}

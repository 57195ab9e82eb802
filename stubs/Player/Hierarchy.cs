// The Unity player's part: what the screen shows (the active hierarchy with its widgets' text) and finding objects by path.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Hierarchy
{
	// The active root objects, oldest first.
	public static List<GameObject> Roots()
	{
		List<GameObject> roots = new List<GameObject>();
		foreach (Object o in Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject go = (GameObject)o;
			if (go.transform.parent == null)
				roots.Add(go);
		}
		return roots;
	}

	// The active object at the path, as GameObject.Find reads it ("Name", "A/B/C", "/Root/B"; "A/B[2]" the second B), without making
	// the blank objects that the engine stand-in makes for the game's missing scene content.
	public static GameObject Find(string path)
	{
		bool fromRoot = path.StartsWith("/");
		string[] parts = (fromRoot ? path.Substring(1) : path).Split('/');
		foreach (Object o in Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject go = (GameObject)o;
			if (go.name != parts[0] || (fromRoot && go.transform.parent != null))
				continue;
			Transform t = go.transform;
			for (int i = 1; i < parts.Length && t != null; i++)
				t = ActiveChild(t, parts[i]);
			if (t != null)
				return t.gameObject;
		}
		return null;
	}

	// "Name", or "Name[n]": the n-th (from 1) active child of that name, where a list holds several.
	static Transform ActiveChild(Transform parent, string name)
	{
		int nth = 1, n, open = name.LastIndexOf('[');
		if (name.EndsWith("]") && open > 0 && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out n) && n > 0)
		{
			nth = n;
			name = name.Substring(0, open);
		}
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name && child.gameObject.activeSelf && --nth == 0)
				return child;
		}
		return null;
	}

	// The object and its active descendants, two spaces a level, each with its label's text, input's value and sprite's name.
	public static void Show(GameObject go, TextWriter output, int depth)
	{
		output.WriteLine(new string(' ', depth * 2) + go.name + Widgets(go));
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject child = t.GetChild(i).gameObject;
			if (child.activeSelf)
				Show(child, output, depth + 1);
		}
	}

	static string Widgets(GameObject go)
	{
		string s = "";
		foreach (UILabel label in go.GetComponents<UILabel>())
			s += "  label \"" + OneLine(label.text) + "\"";
		foreach (UIInput input in go.GetComponents<UIInput>())
			s += "  input \"" + OneLine(input.value) + "\"";
		foreach (UISprite sprite in go.GetComponents<UISprite>())
			s += "  sprite " + (string.IsNullOrEmpty(sprite.spriteName) ? "(none)" : sprite.spriteName);
		return s;
	}

	static string OneLine(string text)
	{
		return text == null ? "" : text.Replace("\r", "").Replace("\n", "\\n");
	}
}

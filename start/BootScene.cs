// The boot scene's objects, as the host adds them: the main camera, the ROOT object and the loading screen START with
// its "txt", "txt-percent" and "star" children.
using UnityEngine;

public static class BootScene
{
	public static ObjectText Text, Percent;

	public static void Build ()
	{
		Host.Build (() => {
			GameObject cam = new GameObject ("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera> ();
			new GameObject ("ROOT").AddComponent<ROOT> ();
			GameObject start = new GameObject ("START");
			start.AddComponent<START> ();
			Text = AddText (start, "txt");
			Percent = AddText (start, "txt-percent");
			new GameObject ("star").transform.SetParent (start.transform);
		});
	}

	static ObjectText AddText (GameObject parent, string name)
	{
		GameObject obj = new GameObject (name);
		obj.transform.SetParent (parent.transform);
		return obj.AddComponent<ObjectText> ();
	}
}

// Stand-in for the Google Play OBB Downloader plug-in. On Android the expansion folder is "obb" under
// persistentDataPath (null elsewhere); an OBB is present when a file main.*.obb / patch.*.obb lies there.
// FetchOBB stands for the store's download, which completes at once with an empty main OBB.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static int FetchRequests;

	public static bool RunningOnAndroid() { return Application.platform == RuntimePlatform.Android; }

	public static string GetExpansionFilePath() {
		return RunningOnAndroid() ? Path.Combine(Application.persistentDataPath, "obb") : null;
	}

	public static string GetMainOBBPath(string expansionFilePath) { return Find(expansionFilePath, "main.*.obb"); }
	public static string GetPatchOBBPath(string expansionFilePath) { return Find(expansionFilePath, "patch.*.obb"); }

	static string Find(string folder, string pattern) {
		if (folder == null || !Directory.Exists(folder)) return null;
		string[] files = Directory.GetFiles(folder, pattern);
		return files.Length > 0 ? files[0] : null;
	}

	public static void FetchOBB() {
		FetchRequests++;
		string folder = GetExpansionFilePath();
		Debug.Log("GooglePlayDownloader.FetchOBB to " + folder);
		if (folder == null) return;
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(Path.Combine(folder, "main.1.obb"), new byte[0]);
	}
}

// Stand-in for the Google Play OBB Downloader plug-in. The expansion folder is "obb" under persistentDataPath on
// Android (null elsewhere); an OBB is present when a file main.*.obb / patch.*.obb lies there. FetchOBB only records
// the request (there is no Play store): a test places the file itself.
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
		Debug.Log("GooglePlayDownloader.FetchOBB");
	}
}

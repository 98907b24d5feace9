using UnityEngine;
using System.Linq;
using System.Text.RegularExpressions;

public static class Tools {

	/// <summary>
	/// Goes before ".png": the Russian pictures carry the plain name, the others "-en".
	/// </summary>
	public static string getLocalSuffix () {
		return ACCOUNT.language == Language.Russian ? "" : "-en";
	}

	/// <summary>
	/// Stable sort by the number in each name.
	/// </summary>
	public static GameObject[] SortByIndex (GameObject[] objs) {
		return objs.OrderBy(obj => getIndex(obj.name)).ToArray();
	}

	/// <summary>
	/// The last number in the name: "node 12" and "12" give 12; -1 when there is none.
	/// </summary>
	public static int getIndex (string name) {
		Match m = Regex.Match(name, @"\d+", RegexOptions.RightToLeft);
		return m.Success ? int.Parse(m.Value) : -1;
	}
}

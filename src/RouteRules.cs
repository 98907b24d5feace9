/*
 * Holds per-line rules for a Person. Each item is keyed by a '-'-joined list of node names and
 * carries a mode, a state, a duration, a lock flag and a clip. RouteRules scans its items in list
 * order and returns the first match, or Person.State.GO when nothing matches. Matching by name
 * array ignores order, but the string overload of GetState compares whole strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RouteRulesItem {

	public string lineName;
	public Person.Mode mode;
	public Person.State state;
	public float duration;
	public bool locked;	
	public AudioClipLocalized clip;	
	private List<string> names = null;
	/// <summary>
	/// Splits lineName on '-' once and caches the result. It stays null for an empty lineName, and
	/// it logs every name on the first read.
	/// </summary>
	public List<string> nodes_names {
		get {
			if (names == null && !string.IsNullOrEmpty(lineName)) {
				string[] strs = lineName.Split(new char[]{'-'}, StringSplitOptions.None);
				if (strs != null && strs.Length > 0) {
					names = new List<string>();
					foreach(string str in strs) {
						names.Add(str);
						Debug.Log(str+" state="+state);
					}
				}
			}
			return names;
		}
	}

	/// <summary>
	/// Ignores order: for an item "a-b", {"b","a"} matches because the counts agree and each given
	/// name is present. Null on either side never matches.
	/// </summary>
	public bool HasNames(string[] names) {
		if (nodes_names == null || names == null || nodes_names.Count != names.Length) {
			return false;
		}
		foreach(string name in names) {
			if (nodes_names == null || !nodes_names.Contains(name)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Tries an exact string match first, then falls back to the order-free name comparison.
	/// </summary>
	public bool HasLine (string lineName) {
		if (this.lineName == lineName)
			return true;
		string[] toCheck = lineName.Split ('-');
		return HasNames (toCheck);
	}

	public string ToString ()
	{
		return "{lineName="+lineName+", mode="+mode.ToString()+", state="+state.ToString()+", duration="+duration.ToString()+", locked="+locked.ToString()+"}";
	}

}

public class RouteRules : MonoBehaviour
{
	public List<RouteRulesItem> items;
	public RouteRulesItem GetRule (string[] nodes_names) {
		if (items != null && items.Count > 0) {
			foreach (RouteRulesItem item in items) {
				if (item != null && item.HasNames(nodes_names)) {
					return item;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Uses the same order-free match as GetRule but returns only the state.
	/// </summary>
	public Person.State GetState (string[] nodes_names) {
		if (items != null && items.Count > 0) {
			foreach (RouteRulesItem item in items) {
				if (item != null && item.HasNames(nodes_names)) {
					return item.state;
				}
			}
		}
		return Person.State.GO;
	}
	/// <summary>
	/// Compares whole strings, so "b-a" does not match an item written "a-b".
	/// </summary>
	public Person.State GetState (string lineName)
	{
		if (items != null && items.Count > 0) {
			foreach (RouteRulesItem item in items) {
				if (item.lineName == lineName) {
					return item.state;
				}
			}
		}
		return Person.State.GO;
	}

	/// <summary>
	/// Returns the state of the first item whose line includes the node at any position.
	/// </summary>
	public Person.State GetStateTo (string nodeName) {
		if (items != null && items.Count > 0) {
			foreach (RouteRulesItem item in items) {
				if (item.nodes_names != null && item.nodes_names.Contains(nodeName)) {
					return item.state;
				}
			}
		}
		return Person.State.GO;
	}

}

/*
 * Builds a directed graph of named nodes in which each edge a→b is kept twice, in a.next and in
 * b.back, and AddNext, RemoveNext and Remove keep both sides matched. The traversals walk these
 * links depth first and share a passed list, so a node is visited once per walk. GetAllList joins
 * the forward and backward walks from one node, and FindNodes, GetNoNextNodes and GetNoBackNodes
 * filter that joined list. GetPath searches forward links only, and every node draws its Id from
 * one static counter shared by all GNode instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class GNode {
	/// <summary>
	/// Static, so ids keep counting across every graph; it starts at 0 and is incremented before
	/// use, so the first node gets 1.
	/// </summary>
	private static ulong id_counter = 0;
	
	private static ulong NewId() {

		id_counter ++;

		// The counter resets when it reaches ulong.MaxValue: starting from MaxValue-1, the
		// increment gives MaxValue, which is greater than this literal, so the counter is logged
		// and reset and that call returns 0; the next call returns 1.
		if (id_counter > 18446744073709551614) {
			Debug.LogError("id_counter is too much!");
			id_counter = 0;
		}

		return id_counter;
	}

	public string name;
	private ulong id;

	/// <summary>
	/// Both lists stay null until the first link is added and are never set back to null, so null
	/// means the node was never linked and an empty list means every link was removed.
	/// </summary>
	private List<GNode> next;
	private List<GNode> back;

	public GNode(string name) {
		this.name = name;
		id = NewId();
	}
	
	public ulong Id {
		get {
			return id;
		}
	}
	
	public void AddNext (GNode node) {
		if (next == null) {
			next = new List<GNode>() {node};
		} else {
			if (!next.Contains (node))
				next.Add (node);
		}
		// This runs even when node was already in next; AddBack also skips duplicates, so calling
		// AddNext again with the same pair changes nothing.
		node.AddBack (this);
	}

	/// <summary>
	/// Splices a node out by linking each predecessor to each successor. Example: with A→B, B→C and
	/// B→D, removing B unlinks A→B, drops B from C and D's back lists and adds A→C and A→D, then
	/// returns C. B keeps its own next list. A node with no back links is left untouched and null
	/// is returned.
	/// </summary>
	private static GNode Remove(GNode node) {

		GNode new_path_end = null;

		if (node != null) {
			
			// A copy is iterated because b.RemoveNext(node) calls node.RemoveBack(b), which
			// removes entries from node.back during the loop.
			List<GNode> back = node.GetBack() != null ? new List<GNode>(node.GetBack()) : null;
			List<GNode> next = node.GetNext();

			if (back != null) {
				foreach(GNode b in back) {
					b.RemoveNext(node);
					if (next != null) {									
						foreach(GNode n in next) {
							n.RemoveBack(node);
							b.AddNext(n);
							if (new_path_end == null) {
								
								new_path_end = n;
							}
						}
					} 											
				}
				
				// If there were no successors, the first predecessor becomes the end returned.
				if (new_path_end == null) {
					new_path_end = back[0];
				}			
			}
		}
		return new_path_end;
	}

	public GNode Remove() {
		return Remove(this);
	}
	
	public void RemoveNext (GNode node) {
		if (next != null) {
			if (next.Contains(node)) {
				next.Remove (node);
				// Removes the mirrored entry so the two lists stay matched.
				node.RemoveBack(this);
			}
		}
	}

	/// <summary>
	/// Private, so a back entry is only ever created through AddNext together with its matching
	/// next entry.
	/// </summary>
	private void AddBack (GNode node) {
		if (back == null) {
			back = new List<GNode>() {node};
		} else {
			if (!back.Contains (node))
				back.Add (node);
		}
	}

	private void RemoveBack (GNode node) {
		if (back != null) {
			if (back.Contains(node)) {
				back.Remove (node);
			}
		}
	}

	/// <summary>
	/// Only the first direct successor with this name is returned; later ones with the same name
	/// are not reached.
	/// </summary>
	public GNode GetNext (string name) {
		if (next != null) {
			foreach (GNode node in next) {
				if (node != null && node.name == name) {
					return node;
				}
			}
		}
		return null;
	}
	
	public GNode GetNext (ulong id) {
		if (next != null) {
			foreach (GNode node in next) {
				if (node != null && node.id == id) {
					return node;
				}
			}
		}
		return null;
	}

	public bool HasNext(GNode node) {
		return next != null && next.Contains(node);
	}

	public List<GNode> FindNodes(string name) {
		return FindNodes(name, this);
	}
	
	/// <summary>
	/// Scans GetAllList from root and returns null, not an empty list, when root is null or no node
	/// matches.
	/// </summary>
	public static List<GNode> FindNodes(string name, GNode root, List<GNode> passed = null) {
		if (root != null) {
			List<GNode> result = null;
			List<GNode> all = root.GetAllList ();
		
			if (all != null) {
				foreach (GNode node in all) {
					if (node != null && node.name == name) {
						if (result == null) {
							result = new List<GNode> ();
						}
						result.Add (node);
					}
				}
			}
		
			return result;
		}
		return null;
	}
	
	public List<GNode> GetNextList() {
		return GetNextList(this);
	}
	
	/// <summary>
	/// Preorder depth-first walk over next links. The passed list is shared by the whole recursion,
	/// so a node already reached, as in a cycle or a diamond, is listed only once, and root always
	/// comes first.
	/// </summary>
	public static List<GNode> GetNextList(GNode root, List<GNode> passed = null) {
		if (root != null) {
			if (passed != null && passed.Contains(root)) {
				return null;
			}
			
			if (passed == null) {
				passed = new List<GNode> ();
			}
			passed.Add (root);
			
			List<GNode> result = new List<GNode> ();
			result.Add (root);
			
			if (root.next != null) {
				foreach (GNode node in root.next) {
					List<GNode> res = GetNextList (node, passed);
					if (res != null) {
						result.AddRange (res);
					}
				}
			}
			
			return result;
		}
		return null;
	}
	
	public List<GNode> GetBackList() {
		return GetBackList(this);
	}

	public static List<GNode> GetBackList(GNode root, List<GNode> passed = null) {
		if (root != null) {
			if (passed != null && passed.Contains(root)) {
				return null;
			}

			if (passed == null) {
				passed = new List<GNode> ();				
			}
			passed.Add (root);
			List<GNode> result = new List<GNode> ();
			result.Add (root);
			
			if (root.back != null) {
				foreach (GNode node in root.back) {
					List<GNode> res = GetBackList (node, passed);
					if (res != null) {
						result.AddRange (res);
					}
				}
			}
			
			return result;
		}
		return null;
	}
	
	public List<GNode> GetAllList() {
		return GetAllList(this);
	}
	
	/// <summary>
	/// Joins the nodes reached through next links alone with those reached through back links
	/// alone. A node reached only by changing direction, such as a sibling under a shared parent,
	/// is left out. A node reached both ways, as in A→B→A, appears twice.
	/// </summary>
	public static List<GNode> GetAllList(GNode root) {
		List<GNode> result = new List<GNode>();

		List<GNode> next = GetNextList(root);
		List<GNode> back = GetBackList(root);

		// Root is taken out of both walks and added once at the end, so it is always the last
		// entry.
		if (next != null) {
			if (next.Contains(root)) {
				next.Remove(root);
			}
			result.AddRange(next);
		}
		if (back != null) {
			if (back.Contains(root)) {
				back.Remove(root);
			}
			result.AddRange(back);
		}
		
		result.Add(root);
		
		return result;
	}

	/// <summary>
	/// Returns the internal list itself, so editing it changes the links without updating the back
	/// lists of the other nodes.
	/// </summary>
	public List<GNode> GetNext() {
		return next;
	}

	public List<GNode> GetBack() {
		return back;
	}

	/// <summary>
	/// Only nodes whose next list is null are counted, so a node whose links were all removed and
	/// left an empty list is not included.
	/// </summary>
	public List<GNode> GetNoNextNodes() {
		List<GNode> all = this.GetAllList();
		
		if (all != null) {
			List<GNode> result = new List<GNode>();
			foreach(GNode node in all) {
				if (node != null && node.GetNext() == null) {
					result.Add (node);
				}
			}
			return result;
		}
		return null;
	}
	
	public List<GNode> GetNoBackNodes() {
		List<GNode> all = this.GetAllList();
		
		if (all != null) {
			List<GNode> result = new List<GNode>();
			foreach(GNode node in all) {
				if (node != null && node.GetBack() == null) {
					result.Add (node);
				}
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// Each name uses only its first match in GetAllList order.
	/// </summary>
	public List<GNode> GetPath(string name_from, string name_to) {		
		List<GNode> from = FindNodes(name_from);
		List<GNode> to = FindNodes(name_to);
		if (from != null && from.Count > 0 && to != null && to.Count > 0) {
			return GetPath(from [0], to [0]);
		}		
		return null;
	}

	/// <summary>
	/// Recursive search along next links that returns from node_from to node_to inclusive, or null.
	/// Each branch builds its path from the tail, and the nodes are prepended as the recursion
	/// unwinds.
	/// </summary>
	public List<GNode> GetPath(GNode node_from, GNode node_to, List<GNode> passed_nodes = null) {
		
		if (node_from == null || node_from.GetNext() == null || node_from.GetNext().Count < 1 || node_to == null) {
			return null;
		}
		
		// passed_nodes is shared across sibling branches, so a node visited in an earlier branch
		// is not searched again from a later one.
		if (passed_nodes != null && passed_nodes.Contains(node_from)) {
			return null;
		}
		
		if (node_from.GetNext().Contains(node_to)) {
			return new List<GNode>() {node_from, node_to};
		}

		if (passed_nodes == null) {
			passed_nodes = new List<GNode>();
		}
		passed_nodes.Add(node_from);


		List<GNode> most_fit_path = null;
		foreach(GNode node in node_from.GetNext()) {
			List<GNode> path = GetPath(node, node_to, passed_nodes);
			
			if (path != null) {
				// The strict comparison keeps the first path found when two paths have the same
				// length.
				if (most_fit_path == null || path.Count < most_fit_path.Count) {
					most_fit_path = path;
				}
			}
		}
		
		if (most_fit_path != null) {
			most_fit_path.Insert(0, node_from);
		}
		
		return most_fit_path;
	}
	
	/// <summary>
	/// Example output: {name=a, id=3, next=[b, c, ], back=[NULL]}.
	/// </summary>
	public string ToString()  {
		
		string next_str = null;		
		if (next != null) {			
			foreach(GNode node in next) {
				if (node != null) {
					next_str += node.name + ", ";	
				}
			}			
		} else {
			next_str = "NULL";
		}
		
		string back_str = null;		
		if (back != null) {			
			foreach(GNode node in back) {
				if (node != null) {
					back_str += node.name + ", ";	
				}
			}			
		} else {
			back_str = "NULL";
		}
		
		return "{name=" + name  
				+ ", id=" + id
				+ ", next=[" + next_str +"]"
				+ ", back=[" + back_str +"]}";		
	}

}

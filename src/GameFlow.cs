/*
 * Computes and caches an ordered walkthrough of the game's actions, then answers which action the
 * player should do next. BuildPath walks from the first action to the last. GetRequred pulls in
 * each step's prerequisites, and GetGatesList routes between locations by the gate chain with the
 * lowest PathWeight; these recursions call each other and share a done list, so an action already
 * planned is not planned again. The raw result is cleared of repeats and back-and-forth gate
 * pairs, then re-linked by PatchPath. A static call counter, reset before each build, caps the
 * recursion, and the GetNext queries compare the cached result with ACCOUNT completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameFlow
{
	public GameFlow()
	{
	}

	//==================================================================================

	public static List<RecordAction> GetGamePath()
	{
		// The path is built once and cached; if building fails the field stays null, so the next
		// call tries the build again.
		if(_gamePath == null)
		{
			_gamePath = BuildPath();
		}

		return _gamePath;
	}

	//==================================================================================

	public static RecordAction GetNextWithTask()
	{
		List<RecordAction> path = GetGamePath();

		// This returns the first uncompleted action that carries task text, gates included, in
		// path order; with no path built there is none.
		for (int i = 0; path != null && i < path.Count; i++)
		{
			if(path[i] != null)
			{
				if(!ACCOUNT.IsActionCompleted(path[i].id))
				{
					if(path[i].txt_task != null)
					{
						return path[i];
					}
				}
			}
		}

		return null;
	}

	//==================================================================================

	public static RecordAction GetNext(bool with_task = false)
	{
		List<RecordAction> path = GetGamePath();

		RecordAction found = null;

		for (int i = 0; path != null && i < path.Count && found == null; i++)
		{
			if(path[i] != null)
			{
				if(!ACCOUNT.IsActionCompleted(path[i].id))
				{
					// An uncompleted gate is skipped over. The search moves ahead to the first
					// later uncompleted non-gate action, with task text if with_task is set. The
					// break only leaves the inner loop; the outer loop stops once found is set.
					if(path[i].gate_location_id != null && i < path.Count - 1)
					{
						for (int j = i + 1; j < path.Count; j++)
						{
							if(path[j] != null)
							{
								if(path[j].gate_location_id == null)
								{
									if(!ACCOUNT.IsActionCompleted(path[j].id))
									{
										if(with_task == false || path[j].txt_task != null)
										{
											found = path[j];
											break;
										}
									}
								}
							}
						}
					}
					else
					{
						found = path[i];
						break;
					}
				}
			}
		}

		return found;
	}

	//==================================================================================

	public static RecordAction GetNext(string location_from_id)
	{
		RecordAction next = GetNext();

		if(next != null)
		{
			RecordAction action_from = null;

			// If the next action is already in the starting location, it is the one returned.
			// Otherwise the first gate on the route from location_from_id is returned, or null if
			// there is no route.
			if(next.location_id == location_from_id)
			{
				action_from = next;
			}
			else
			{
				List<RecordAction> done_list = new List<RecordAction>();
				
				List<RecordAction> actions = ACTIONS.GetActions();
				for (int i = 0; i < actions.Count; i++)
				{
					RecordAction action = actions[i];
					if(action != null && ACCOUNT.IsActionCompleted(action.id))
					{
						done_list.Add(action);
					}
				}

				// The counter is reset so this route search gets a fresh tmp_break budget instead
				// of whatever a previous search left.
				tmp_count = 0;
				List<RecordAction> gates_list = GetGatesList(location_from_id, next.location_id, null, null);
				if(gates_list != null)
				{
					// Only the first gate of the route is returned; with a null done list the
					// route is weighted by its entry count plus 100 for every listed prerequisite.
					action_from = gates_list[0];
				}
			}

			return action_from;
		}

		return null;
	}

	//==================================================================================

	private static string _tmp_error = null;
	
	/// <summary>
	/// Appends each assigned message followed by " ... " and keeps only the last 500 characters;
	/// e.g. a 520-character result loses its first 20.
	/// </summary>
	static string tmp_error
	{
		set
		{
			_tmp_error += value + " ... ";
			
			if(_tmp_error.Length > 500)
			{
				int start = _tmp_error.Length - 500;
				_tmp_error = _tmp_error.Remove(0, start);
			}
		}
		
		get
		{
			return _tmp_error;
		}
	}
	
	//==================================================================================
	
	static ulong tmp_count = 0;
	
	/// <summary>
	/// Each read uses one step of a shared budget: it returns false and increments tmp_count until
	/// the count passes 10000, then returns true on every read until tmp_count is reset. Each
	/// recursive search reads it on entry, so one build does a bounded amount of work.
	/// </summary>
	static bool tmp_break
	{
		get
		{
			if(tmp_count > 10000)
			{
				return true;
			}
			else
			{
				tmp_count++;
			}
			
			return false;
		}
	}

	//==================================================================================

	private static List<RecordAction> BuildPath()
	{
		// Reset so the whole build starts with a fresh loop budget.
		tmp_count = 0;
		RecordAction action_from = ACTIONS.GetFirstAction();
		RecordAction action_to = ACTIONS.GetLastAction();

		List<RecordAction> done_list = new List<RecordAction>();

		List<RecordAction> path = BuildPath(action_from, action_to, done_list);
		
		if(path == null)
		{
			Debug.LogError("no path was built!");

			return null;
		}

		// This read reports whether any step of the build ran out of budget; the partial path is
		// still used and only an error with the collected messages is logged.
		if(tmp_break)
		{
			Debug.LogError("overloop! " + tmp_error);
		}

		// A recursive BuildPath call starts with the entry that already ends the path, so
		// consecutive repeats appear; this pass keeps one entry of each run, comparing references.
		List<RecordAction> list = new List<RecordAction>();
		for (int i = 0; i < path.Count; i++)
		{
			RecordAction item = path[i];
			
			if(i == 0 || item != path[i - 1])
			{
				list.Add(item);
			}
		}
		path = list;
		
		// Drops each gate whose neighbour is its reverse, e.g. a gate in A leading to B next to a
		// gate in B leading to A; both are removed, since each sees the other as a neighbour.
		list = new List<RecordAction>();
		for (int i = 0; i < path.Count; i++)
		{
			RecordAction item = path[i];
			
			if(item.gate_location_id == null || !IsNullGate(i, path))
			{
				list.Add(item);
			}
		}

		list = PatchPath(list);

		return list;
	}

	//==================================================================================

	static bool IsNullGate(int i, List<RecordAction> path)
	{
		// Both neighbours are checked; the bounds keep the first and last entries from reading
		// outside the list.
		if(i > 0)
		{
			if(IsNullGate(path[i], path[i - 1]))
			{
				return true;
			}
		}

		if(i < path.Count - 1)
		{
			if(IsNullGate(path[i], path[i + 1]))
			{
				return true;
			}
		}

		return false;
	}

	//==================================================================================

	static bool IsNullGate(RecordAction gate1, RecordAction gate2)
	{
		// True only when both are gates leading in opposite directions between the same two
		// locations.
		if(gate1 == null || gate2 == null) return false;
		if(gate1.gate_location_id == null || gate2.gate_location_id == null) return false;
		return gate1.location_id == gate2.gate_location_id && gate1.gate_location_id == gate2.location_id;
	}

	//==================================================================================

	static List<RecordAction> PatchPath(List<RecordAction> path)
	{
		// Resets the loop budget for the GetGatesList calls below.
		tmp_count = 0;

		List<RecordAction> list = new List<RecordAction>();
		// The first pass keeps the first occurrence of each entry and drops every gate no entry of
		// the path depends on.
		for (int i = 0; i < path.Count; i++)
		{
			if(!list.Contains(path[i]))
			{
				if(path[i].gate_location_id == null || IsRequired(path[i], path))
				{
					list.Add(path[i]);
				}
			}
		}
		path = list;

		// The second pass reconnects the path: after removals two neighbours can lie in different
		// locations, so the gate route between them is inserted.
		list = new List<RecordAction>();
		for (int i = 0; i < path.Count; i++)
		{
			list.Add(path[i]);

			if(i < path.Count - 1)
			{
				// A gate leaves the player at the location it leads to; any other action leaves
				// them at its own location.
				string location_from = path[i].gate_location_id != null ? path[i].gate_location_id : path[i].location_id;
				string location_to = path[i + 1].location_id;
				
				if(location_from != location_to)
				{
					// A null done list makes PathWeight charge 100 for every listed prerequisite;
					// if no route exists, the two entries stay adjacent with no gates between
					// them.
					List<RecordAction> gates = GetGatesList(location_from, location_to, null, null);

					if(gates != null)
					{
						list.AddRange(gates);
					}
				}
			}
		}

		return list;
	}

	//==================================================================================

	static bool IsRequired(RecordAction action, List<RecordAction> path)
	{
		// An action counts as required if any path entry lists its id as a required, activating or
		// done-on id, or if the action awards a tool some entry requires.
		if(action != null)
		{
			foreach (RecordAction a in path)
			{
				if(a != null)
				{
					if(a.required_ids != null && a.required_ids.Contains(action.id))
					{
						return true;
					}

					if(a.activate_on_ids != null && a.activate_on_ids.Contains(action.id))
					{
						return true;
					}

					if(a.done_on_ids != null && a.done_on_ids.Contains(action.id))
					{
						return true;
					}

					if(action.award_tools != null && action.award_tools.Contains(a.required_tool))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	//==================================================================================

	static List<RecordAction> BuildPath(RecordAction action_from, RecordAction action_to, List<RecordAction> done_list = null)
	{
		// Returns action_from, then all that must happen to reach action_to, ending with
		// action_to, or null when no route exists or the budget runs out. done_list is shared with
		// the callers and grows with each planned action.
		if(tmp_break)
		{
			tmp_error = "GetPath overloop: " + action_from.id + " -> " + action_to.id;
			return null;
		}

		if(action_from == null || action_to == null) return null;

		List<RecordAction> path = new List<RecordAction> { action_from };

		if(done_list == null)
		{
			done_list = new List<RecordAction>();
		}

		AddRange(done_list, action_from);

		List<RecordAction> gates = null;

		// Starting from a gate means starting where it leads; e.g. a gate in A leading to B makes
		// B the start.
		string location_from = action_from.gate_location_id != null ? action_from.gate_location_id : action_from.location_id;
		string location_to = action_to.location_id;

		if(location_from != location_to)
		{
			// The route is weighed against done_list, so gates whose prerequisites are already
			// planned cost less.
			gates = GetGatesList(location_from, location_to, done_list);
			if(gates != null)
			{
				gates.Add(action_to);
			}
			else 
			{
				Debug.LogError("no path from " + action_from.id + " to " + action_to.id);
				Debug.Log(location_from + " -> " + location_to);

				return null;
			}
		}
		else
		{
			if(gates == null)
			{
				gates = new List<RecordAction>();
			}
			
			gates.Add(action_to);
		}

		// Each gate of the route, and finally action_to, is handled in order; a step already
		// planned is simply appended, otherwise its prerequisites are planned first.
		for (int i = 0; i < gates.Count; i++) 
		{
			if(tmp_break)
			{
				tmp_error = "GetPath overloop 2: " + action_from.id + " -> " + action_to.id + " gate=" + gates[i].id;
				return null;
			}

			if(done_list.Contains(gates[i]))
			{
				path.Add(gates[i]);
			}
			else
			{
				// A copy is taken before GetRequred adds to done_list; the sub-path below is
				// planned against this earlier state and merged back only if it succeeds.
				List<RecordAction> done_list_required = new List<RecordAction>(); 
				done_list_required.AddRange(done_list);

				List<RecordAction> required = GetRequred(gates[i], done_list);

				if(required != null)
				{
					// The sub-path runs from the current end of the path to the first prerequisite
					// and begins with that end entry, which is why BuildPath() later removes
					// consecutive repeats.
					List<RecordAction> full_path = BuildPath(path[path.Count - 1], required[0], done_list_required);

					if(full_path != null)
					{
						AddRange(done_list, done_list_required);
						AddRange(done_list, full_path);

						path.AddRange(full_path);
					}

					// Prerequisites are appended even if the sub-path failed, so the step still
					// comes after them.
					path.AddRange(required);
				}

				path.Add(gates[i]);

				// A null required list is ignored by AddRange.
				AddRange(done_list, required);
				AddRange(done_list, gates[i]);
			}
		}

		return path;
	}

	//==================================================================================

	private static List<RecordAction> GetRequred(RecordAction action, List<RecordAction> done_list = null)
	{
		// Returns the actions that must be planned before action, in order, or null when there are
		// none, when action is already in done_list, or when the budget runs out.
		if(tmp_break)
		{
			tmp_error = "GetRequired overloop: " + action.id;
			return null;
		}

		if(action == null) return null;

		if(done_list != null && done_list.Contains(action)) return null;

		// Ids come from required ids, the action that awards the required tool, activating ids and
		// done-on ids, each id taken once.
		List<string> ids = new List<string>();
		
		if(action.required_ids != null)
		{
			foreach (string s in action.required_ids)
			{
				if(!ids.Contains(s))
				{
					ids.Add(s);
				}
			}
		}

		if(action.required_tool != ToolType.NONE)
		{
			RecordAction tool_action = ACTIONS.GetAction(action.required_tool);
			if(tool_action != null)
			{
				if(!ids.Contains(tool_action.id))
				{
					ids.Add(tool_action.id);
				}
			}
			else
			{
				Debug.LogError("no actions found for tool: " + action.required_tool);
			}
		}

		if(action.activate_on_ids != null)
		{
			foreach (string s in action.activate_on_ids)
			{
				if(!ids.Contains(s))
				{
					ids.Add(s);
				}
			}
		}

		if(action.done_on_ids != null)
		{
			foreach (string s in action.done_on_ids)
			{
				if(!ids.Contains(s))
				{
					ids.Add(s);
				}
			}
		}

		if(ids != null && ids.Count > 0)
		{
			if(done_list == null)
			{
				done_list = new List<RecordAction>();
			}

			List<RecordAction> list = new List<RecordAction>();
			foreach (string s in ids)
			{
				if(tmp_break)
				{
					tmp_error = "GetRequired overloop 2: " + s;
					return null;
				}

				RecordAction tmpAction = ACTIONS.GetAction(s);

				// For each prerequisite not yet planned, its own prerequisites come first, then
				// the route from it to action; if no route is built, the prerequisite alone is
				// listed.
				if(!done_list.Contains(tmpAction))
				{
					List<RecordAction> required = GetRequred(tmpAction, done_list);
					
					if(required != null)
					{
						list.AddRange(required);
					}

					// Marking these before the BuildPath call keeps that call from planning them
					// again.
					AddRange(done_list, required);
					AddRange(done_list, tmpAction);

					// This route ends with action itself, so action can appear in the result;
					// repeats are removed later by PatchPath.
					List<RecordAction> path = BuildPath(tmpAction, action, done_list);
					if(path != null)
					{
						AddRange(done_list, path);
						list.AddRange(path);
					}
					else
					{
						list.Add(tmpAction);
					}
				}
			}

			if(list != null && list.Count > 0)
			{
				return list;
			}
		}

		return null;
	}

	//==================================================================================

	private static List<RecordAction> GetGatesList(string location_from, string location_to, List<RecordAction> done_list, List<string> locations_passed = null)
	{
		// Depth-first search for a gate chain: an empty list when both locations are equal, null
		// when either is null, when location_from was already visited, or when no gate leads on.
		if(tmp_break)
		{
			tmp_error = location_from + "->" + location_to + " overloop";
			return null;
		}

		if(location_from == null || location_to == null)
		{
			return null;
		}
		else if(location_from == location_to)
		{
			return new List<RecordAction>();
		}
		else if(locations_passed != null && locations_passed.Contains(location_from))
		{
			return null;
		}
		else
		{
			if(locations_passed == null)
			{
				locations_passed = new List<string>();
			}

			// locations_passed is one list shared by every branch of the search, so a location
			// reached by an earlier branch is not searched again from a later one.
			locations_passed.Add(location_from); 
		
			List<RecordAction> gates_from = ACTIONS.GetGatesFrom(location_from);

			if(gates_from != null && gates_from.Count > 0)
			{
				//прямой путь из from в to
				foreach (RecordAction action in gates_from)
				{
					if(action.gate_location_id == location_to)
					{
						return new List<RecordAction> { action };
					}
				}
				
				//путь с перегрузкой
				List<RecordAction> path = null;
				int path_weight = int.MaxValue;

				foreach (RecordAction action in gates_from)
				{
					// help_ignore only excludes gates from longer routes; the direct check above
					// accepts them.
					if(action.help_ignore) continue;

					List<RecordAction> tmpPath = GetGatesList(action.gate_location_id, location_to, done_list, locations_passed);
					
					if(tmpPath != null) 
					{
						tmpPath.Insert(0, action);

						// The route with the lowest PathWeight wins; on equal weight the first one
						// found stays.
						int tmp_weight = PathWeight(tmpPath, done_list);
						
						if(path == null || tmp_weight < path_weight) 
						{
							path = tmpPath;
							path_weight = tmp_weight;
						}
					}
				}
				
				return path;
			}
		}

		return null;
	}

	//==================================================================================

	private static int PathWeight(List<RecordAction> path, List<RecordAction> done_list)
	{
		// Weight is the entry count plus 100 for each listed prerequisite not in done_list, or for
		// every one when done_list is null; e.g. two gates, one with a single unplanned required
		// id, weigh 2 + 100 = 102.
		int result = path != null ? path.Count : int.MaxValue;

		if(result < int.MaxValue)
		{
			foreach (RecordAction action in path)
			{
				List<string> action_required_ids_list = new List<string>();

				if(action.required_ids != null)
				{
					action_required_ids_list.AddRange(action.required_ids);
				}
				
				if(action.activate_on_ids != null)
				{
					action_required_ids_list.AddRange(action.activate_on_ids);
				}
				
				if(action.required_tool != ToolType.NONE)
				{
					action_required_ids_list.Add(ACTIONS.GetAction(action.required_tool).id);
				}
				
				if(action.done_on_ids != null)
				{
					action_required_ids_list.AddRange(action.done_on_ids);
				}

				if(done_list == null)
				{
					result += action_required_ids_list.Count * 100;
				}
				else if(action_required_ids_list.Count > 0)
				{
					foreach (string a in action_required_ids_list) 
					{
						if(!done_list.Contains(ACTIONS.GetAction(a)))
						{
							result += 100;
						}
					}
				}
			}
		}

		return result;
	}

	//==================================================================================

	static List<RecordAction> tmp_done_list = null;

	/// <summary>
	/// Adds item to dst once, ignoring a null list or item, and also records it once in the static
	/// tmp_done_list, which keeps its contents across calls.
	/// </summary>
	static void AddRange(List<RecordAction> dst, RecordAction item)
	{
		if(dst == null || item == null) return;

		if(!dst.Contains(item))
		{
			dst.Add(item);
		}

		//-----

		if(tmp_done_list == null)
		{
			tmp_done_list = new List<RecordAction>();
		}

		if(!tmp_done_list.Contains(item))
		{
			tmp_done_list.Add(item);
		}
	}

	//-----

	static void AddRange(List<RecordAction> dst, List<RecordAction> src)
	{
		// A null src is ignored, so callers can pass a null prerequisite list.
		if(dst == null || src == null) return;

		for (int i = 0; i < src.Count; i++)
		{
			AddRange(dst, src[i]);
		}
	}
	
	//==================================================================================
	
	static string LogNodes(GNode node)
	{
		// Builds debug text for every node GetAllList returns.
		if(node != null)
		{
			return LogNodes(node.GetAllList());
		}
		
		return null;
	}
	
	//==================================================================================
	
	static string LogNodes(List<GNode> node_list)
	{
		string str = string.Empty;
		
		foreach (GNode node in node_list) 
		{
			if(node != null)
			{
				// An entry is tagged FINAL when the node's name matches a game-over action and
				// FREE when GetBack returns null, followed by the node text and the action text.
				RecordAction action = ACTIONS.GetAction(node.name);
				
				if(action != null && action.gameOver)
				{
					str += "==== FINAL";
				}
				
				if(node.GetBack() == null)
				{
					str += "++++ FREE";
				}
				
				str += node.ToString();
				
				if(action != null) 
				{
					str += "\naction: " + action.ToString();
				}
				
				str += "\n\n";
			}
		}
		
		return str;
	}

	//==================================================================================

	public static string LogNames(GNode node)
	{
		return LogNames(node.GetAllList());
	}

	//==================================================================================

	public static string LogNames(List<GNode> nodes)
	{
		// One line per node with its name and Id.
		string str = string.Empty;
		
		if(nodes != null)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				str += nodes[i].name + " id=" + nodes[i].Id + "\n";
			}
		}

		return str;
	}

	//==================================================================================

	static string LogNames(List<RecordAction> list, string separator = ", ")
	{
		// Ids are joined by the separator, which also follows the last id.
		string str = string.Empty;
		
		if(list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				str += list[i].id + separator;
			}
		}
		
		return str;
	}

	//**********************************************************************************

	private static List<RecordAction> _gamePath = null;
}

/*
 * Keeps an array of IdData entries unique by id, with null standing for empty, and grows or
 * shrinks it by copying into new arrays. Add skips ids already present, RemoveAtTime drops entries
 * below a time cutoff, and Compare returns entries of another array whose ids are not stored yet.
 */
using UnityEngine;
using System.Collections;

public class IdDataList
{
	private IdData[] list = null;
	
	/// <summary>
	/// Linear search that returns the first matching position or -1.
	/// </summary>
	public int GetIndex(int id) {
		if(list != null) {
			for(int i=0; i<list.Length; i++) {
				if(list[i].id == id) return i;
			}
		}
		return -1;
	}
	
	public float GetTime(int id) {
		int index = GetIndex(id);
		if(index >= 0) return list[index].time;
		// -1 marks a missing id, so a stored time of -1 looks the same.
		return -1;
	}
	
	public void Add(IdData[] idds) {
		if(idds != null) {
			if(list == null) {
				// The first batch is adopted as the list itself, with no copy and no duplicate
				// check.
				list = idds;
			}
			else {
				ArrayList addList = new ArrayList();
				foreach (IdData add in idds) {
					int index = GetIndex(add.id);
					// Ids are checked only against the existing list, not against others in the
					// same batch.
					if(index < 0) addList.Add(add);
				}
				if(addList.Count > 0) {
					IdData[] newList = new IdData[list.Length + addList.Count];
					list.CopyTo(newList, 0);
					for(int i=0; i<addList.Count; i++) {
						newList[i + list.Length] = (IdData)addList[i];
					}
					list = newList;
				}
			}
		}
	}
	
	public void Add(int id, float time) {
		IdData idd = new IdData{id = id, time = time};
		if(list == null) {
			list = new IdData[] {idd};
		}
		else {
			int index = GetIndex(id);
			if(index < 0) {
				IdData[] newList = new IdData[list.Length + 1];
				list.CopyTo(newList, 0);
				newList[newList.Length - 1] = idd;
				list = newList;
			}
		}
	}
	
	/// <summary>
	/// Keeps entries whose time is at or above the cutoff; e.g. times 1, 5, 9 with cutoff 5 keep 5
	/// and 9. If nothing remains, the list becomes null.
	/// </summary>
	public void RemoveAtTime(float time) {
		if(list == null) return;
		ArrayList lst = new ArrayList();
		foreach (IdData idd in list) {
			if(idd.time >= time) lst.Add(idd);
		}
		if(lst.Count > 0) {
			list = new IdData[lst.Count];
			for(int i=0; i<lst.Count; i++) {
				list[i] = (IdData)lst[i];
			}
		}
		else {
			list = null;
		}
	}
	
	public void Remove(int id) {
		int index = GetIndex(id);
		if(index >= 0) {
			if(list.Length > 1) {
				IdData[] newList = new IdData[list.Length - 1];
				// Copies entries before index straight across and shifts later ones down by one.
				for(int i=0; i<list.Length-1; i++) {
					if(i < index) newList[i] = list[i];
					if(i >= index) newList[i] = list[i+1];
				}
				list = newList;
			}
			else {
				list = null;
			}
		}
	}
	
	public void Remove(IdData[] idds) {
		if(idds != null) {
			foreach (IdData idd in idds) {
				Remove(idd.id);
			}
		}
	}
	
	public void Clear() {
		list = null;
	}
	
	public IdData[] Compare(IdData[] idds) {
		// With nothing stored, the input array itself comes back. Otherwise the result is a new
		// array of unknown ids, or null if there are none.
		if(list == null) return idds;
		
		IdData[] result = null;
		
		if(idds != null) {
			ArrayList resultList = new ArrayList();
			foreach (IdData idd in idds) {
				int index = GetIndex(idd.id);
				if(index < 0) resultList.Add(idd);
			}
			if(resultList.Count > 0) {
				result = new IdData[resultList.Count];
				for(int i=0; i<resultList.Count; i++) {
					result[i] = (IdData)resultList[i];
				}
			}
		}
		
		return result;
	}
	
	public IdData[] GetList() {
		return list;
	}
	
	public int Count() {
		if(list != null) return list.Length;
		return 0;
	}
}

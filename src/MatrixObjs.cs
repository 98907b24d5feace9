/*
 * Keeps GameObjects in an nx by ny grid, filled row by row from a flat array, and runs a
 * sliding-tile game on it in which a null cell is the hole. GetFreeDir finds a cell's empty
 * neighbour and scales that direction to the world spacing of nearby tiles. Remix shuffles by
 * sliding random movable neighbours into the hole, moving both the grid entries and the
 * transforms. SwitchObjects swaps two tiles in the grid and in space.
 */
using UnityEngine;
using System.Collections;

public class MatrixObjs {

	GameObject[,] matrix;
	int nx, ny;

	/// <summary>
	/// Infers the grid size from distinct exact x and y world coordinates, e.g. objects at x 0, 1,
	/// 2 and y 0, 1 give a 3 by 2 grid. Positions that differ by any float amount count as separate
	/// columns, and objects are placed in array order, not sorted by position.
	/// </summary>
	public MatrixObjs(GameObject[] objs) {
		ArrayList px = new ArrayList();
		ArrayList py = new ArrayList();

		foreach (GameObject go in objs) {
			float x = go.transform.position.x;
			float y = go.transform.position.y;
			
			int index = -1;
			
			if (px.Count  > 0) {
				for (int i=0; i<px.Count; i++) {
					float v = (float)px[i];
					if (v == x) {
						index = i;
						break;
					}
				}
			}
			if (index < 0) {
				px.Add(x);
			}
			
			index = -1;
			if (py.Count  > 0) {
				for (int i=0; i<py.Count; i++) {
					float v = (float)py[i];
					if (v == y) {
						index = i;
						break;
					}
				}
			}
			if (index < 0) {
				py.Add(y);
			}
		}

		Init(px.Count, py.Count, objs);
	}


	public MatrixObjs(int nx, int ny, MonoBehaviour[] items) {

		// Unwraps each component to its GameObject, keeping the array order.
		GameObject[] list = new GameObject[items.Length];
		for (int i=0; i<list.Length; i++) {
			list[i] = items[i].gameObject;
		}
		Init(nx, ny, list);

	}

	public MatrixObjs(int nx, int ny, GameObject[] objs) {
		Init(nx, ny, objs);
	}

	public void Init(int nx, int ny, GameObject[] objs) {
		this.nx = nx;
		this.ny = ny;
		matrix = new GameObject[nx, ny];
		for (int index = 0; index < objs.Length; index++) {
			// Row-major fill: index 7 with nx 3 gives iy 2 and ix 1; objects beyond nx*ny are
			// dropped.
			int iy = Mathf.FloorToInt((float)index / (float)nx);
			int ix = (index - (iy * nx));
			if ((ix < nx) && (iy < ny)) {
				matrix[ix, iy] = objs[index];
			}
		}
        Debug.Log("matrix size = " + nx + " : " + ny);
	}
	

	public GameObject GetObject(int x, int y) {
		// Out-of-range coordinates read as null, the same value as an empty cell.
		if ((x >= 0) && (y >= 0) && (x < nx) && (y < ny)) {
			return matrix[x,y];
		} else {
			return null;
		}
	}

	public void SetObject(int x, int y, GameObject obj) {
		if ((x >= 0) && (y >= 0) && (x < nx) && (y < ny)) {
			matrix[x,y] = obj;
		}
	}

	public void SwitchObjects(int x1, int y1, int x2, int y2) {
		GameObject obj1 = GetObject(x1, y1);
		GameObject obj2 = GetObject(x2, y2);

		// Swaps only when both cells hold objects, exchanging both the grid slots and the world
		// positions.
		if ((obj1 != null) && (obj2 != null)) {
			SetObject(x1, y1, obj2);
			SetObject(x2, y2, obj1);
			
			Vector3 pos = obj1.transform.position;
			obj1.transform.position = obj2.transform.position;
			obj2.transform.position = pos;
		}
	}

	public Vector2 GetPos(GameObject obj) {
		// Stays (-1,-1) when obj is absent; a null obj finds an empty cell.
		int x = -1;
		int y = -1;
		for (int ix=0; ix<nx; ix++) {
			for (int iy=0; iy<ny; iy++) {
				if (GetObject(ix, iy) == obj) {
					x = ix;
					y = iy;
					break;
				}
			}		
		}

		return new Vector2(x, y);
	}

	public Vector2 GetFreeDir(GameObject obj) {
		Vector2 pos = GetPos(obj);
		return GetFreeDir((int)pos.x, (int)pos.y);
	}

	public Vector2 GetFreeDir(int x, int y) {
		// When several neighbours are free, the last check wins, in the order x+1, x-1, y+1, y-1.
		// The y component is flipped (a free y+1 gives -1), and the lines below undo that with dy
		// = y - dir.y; e.g. from (1,1) with (1,2) empty, dir is (0,-1) and dy is 2.
		Vector2 dir = Vector2.zero;
		if ((x >= 0) && (y >= 0) && (x < nx) && (y < ny)) {
			if ((x < (nx-1)) && (GetObject(x+1, y) == null)) {
				dir = new Vector2(1, 0);
			}
			if ((x > 0) && (GetObject(x-1, y) == null)) {
				dir = new Vector2(-1, 0);
			}
			
			if ((y < (ny-1)) && (GetObject(x, y+1) == null)) {
				dir = new Vector2(0, -1);
			}
			if ((y > 0) && (GetObject(x, y-1) == null)) {
				dir = new Vector2(0, 1);
			}
		}

		if (dir != Vector2.zero) {

			Vector2 pos1 = (Vector2)GetObject(x, y).transform.position;
			Vector2 pos2 = pos1;
			int dx = x + (int)dir.x;
			int dy = y - (int)dir.y;
			
			// A move along y measures the spacing from a tile beside column x in the target row,
			// keeping pos1's x so that only the vertical gap counts.
			if (dx == x) {
				GameObject test = GetObject(x+1, dy);
				if (test == null) {
					test = GetObject(x-1, dy);
				}
				if (test != null) {
					pos2 = (Vector2)test.transform.position;
					pos2.x = pos1.x;
				}
			}

			if (dy == y) {
				GameObject test = GetObject(dx, y+1);
				if (test == null) {
					test = GetObject(dx, y-1);
				}
				if (test != null) {
					pos2 = (Vector2)test.transform.position;
					pos2.y = pos1.y;
				}
			}
			// Scales the unit direction to the measured spacing; with no tile to measure from,
			// pos2 equals pos1 and the result is zero.
			dir *= (pos2 - pos1).magnitude;
		}
		return dir;
	}


	private bool IsMovable(int x, int y) {
		// A cell is movable when it holds an object next to an empty cell.
		if ((GetObject(x, y) == null) || (GetFreeDir(x, y) == Vector2.zero)) {
			return false;
		} else {
			return true;
		}
	}

	private Vector2 GetRandomPos(int x, int y) {
		// Starts at a random quarter turn (Random.Range over ints gives 0 to 4) and tries up to
		// four directions around (x,y); returns (x,y) itself when no neighbour can move.
		float dir = Random.Range(0, 5) * Mathf.PI / 2f;
		int tries = 0;
		while (tries < 4) {
			int dx = Mathf.RoundToInt(x + Mathf.Cos(dir));
			int dy = Mathf.RoundToInt(y + Mathf.Sin(dir));
			if (IsMovable(dx, dy)) {
				return new Vector2(dx, dy);
			}
			dir = dir + Mathf.PI/2f;
			tries++;
		}
		return new Vector2(x, y);
	}

	public void Remix() {
		// The hole is the last empty cell in scan order, and it then walks through the grid as
		// tiles slide into it.
		int x = 0;
		int y = 0;
		for (int ix=0; ix<nx; ix++) {
			for (int iy=0; iy<ny; iy++) {
				if ((GetObject(ix, iy) == null)) {
					x = ix;
					y = iy;
				}
			}		
		}


		// The move count scales with the grid size: a 3 by 3 grid gives 18 to 22 moves.
		int count = Mathf.FloorToInt(Random.Range(nx*ny*2, nx*ny*2.5f));
		Debug.Log("mix count=" + count);
		for (int i=0; i<count; i++) {
			Vector2 pos = GetRandomPos(x, y);
			int dx = (int)pos.x;
			int dy = (int)pos.y;
			GameObject obj = GetObject(dx, dy);
			Vector2 dir = GetFreeDir(dx, dy);
			if ((obj != null) && (dir != Vector2.zero)) {
				// The tile moves in world space by the spacing-scaled dir while its grid entry
				// moves into the hole, and the hole takes over the tile's old cell.
				obj.transform.position += (Vector3)dir;

				SetObject(dx, dy, null);
				SetObject(x, y, obj);
				
				x = dx;
				y = dy;
			}
		}

	}

	public string ToString() {
		// Rows print by iy with comma-separated columns and empty cells as null, and a closing
		// bracket follows the last row.
		string rez = "matrix[\n";
		for (int iy=0; iy <ny; iy++) {
			for (int ix=0; ix <nx; ix++) {
				string name = "null";
				GameObject obj = GetObject(ix, iy);
				if (obj != null) {
					name = obj.name;
				}
				rez = rez + name;
				if (ix < (nx-1)) {
					rez = rez + ", ";
				}
			}
			rez = rez + "\n";
			if (iy == (ny-1)) {
				rez = rez + "]"; 
			}
		}
		return rez;
	}

}

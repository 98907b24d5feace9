/*
 * Builds an undirected graph of Node objects from this object's children and from linesNames
 * entries such as "1-2", which link two children by their index. Setup runs lazily once: Start or
 * the first query calls Init. Init gathers and orders the children, and CreateMesh then merges
 * nodes that share a position and draws a line object per edge. GetNode and GetPath answer
 * nearest-node and path queries on the finished graph. The graph's shape depends on exact Vector3
 * equality of child positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class Route : MonoBehaviour
{
	public string[] linesNames;
	public GameObject lineProto;
	public bool isLocal = true;
	public Color debugDrawColor = Color.magenta;

	protected Node nodes;
	protected Node lastNode;
	private GameObject[] objNodes;	    
	private List<GameObject> lines;
	private bool ready = false;

	void Start ()
	{
		if (!ready) {
			Init ();
		}
	}	

	/// <summary>
	/// The ready flag makes Init idempotent, because queries may arrive before Start has run.
	/// </summary>
	void Init ()
	{
		if (ready) {
			return;
		}
		objNodes = ObjBase.GetChilds (this.gameObject);
		objNodes = Tools.SortByIndex (objNodes);
		nodes = CreateMesh (linesNames, objNodes);
		ready = true;
	}
	
	public Node GetNode (Vector3 point)
	{
		if (!ready) {
			Init ();
		}
		return nodes.GetNearestNode (point);
	}

	public List<Node> GetPath (Node nodeFrom, Node nodeTo)
	{
		return Node.GetPath (nodeFrom, nodeTo);
	}	

	public List<Node> GetPath (Vector3 source, Vector3 dest)
	{
		if (!ready) {
			Init ();
		}		
		Node nodeFrom = nodes.GetNearestNode (source);
		Node nodeTo = nodes.GetNearestNode (dest);
		return Node.GetPath (nodeFrom, nodeTo);
	}
	
	
	/// <summary>
	/// Returns one world-space vector from the node to each neighbour, using this transform's
	/// matrix on both ends.
	/// </summary>
	private Vector3[] collectAxis (Node node)
	{
		Vector3[] ret = new Vector3[node.nodes.Length];
		Matrix4x4 mtx = transform.localToWorldMatrix;
		Vector3 point = mtx.MultiplyPoint (node.point);
		for (int i = 0; i < node.nodes.Length; i++) {
			Vector3 point1 = mtx.MultiplyPoint (node.nodes [i].point);
			ret [i] = point1 - point;
		}
		return ret;
	}	

	private Node getNearestNode (Vector3 pos)
	{
		Node ret = null;
		float min = float.MaxValue;
		Node[] list = nodes.getNodeList ();
		foreach (Node n in list) {
			float m = (pos - n.point).magnitude;
			if (m < min) {
				min = m;
				ret = n;
			}
		}
		return ret;
	}

	/// <summary>
	/// Separators are tried in a fixed order: '-' first, then ',', then a space, so "3,4" gives
	/// {"3","4"}. A string with none of these, such as "5", returns null.
	/// </summary>
	string[] getIndexStrs (string str)
	{		
		if (str.Contains ("-")) {
			return str.Split ('-');
		}		
		if (str.Contains (",")) {
			return str.Split (',');
		}
		if (str.Contains (" ")) {
			return str.Split (' ');
		}	
		return null;
	}

	/// <summary>
	/// int.Parse throws FormatException on any part that is not an integer, such as an empty part
	/// from "3--4".
	/// </summary>
	int[] getIndexes (string str)
	{
		string[] arr = getIndexStrs (str);
		if (arr == null) {
			return null;
		}
		int[] indexes = new int[arr.Length];
		for (int i = 0; i < arr.Length; i++) {
			indexes [i] = int.Parse (arr [i]);	
		}
		return indexes;
	}

	GameObject getObjNode (int index)
	{		
		foreach (GameObject go in objNodes) {
			if (go != null && Tools.getIndex (go.name) == index) {
				return go;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The prototype is placed at the start point and turned with LookAt so its local z axis faces
	/// the end. Its z scale is then set to the distance: from (0,0,0) to (0,0,3) the scale is
	/// (1,1,3).
	/// </summary>
	void outLine (Vector3 pointFrom, Vector3 pointTo)
	{
		Matrix4x4 mtx = transform.localToWorldMatrix;
		Vector3 pt = mtx.MultiplyPoint (pointTo);
		Vector3 pf = mtx.MultiplyPoint (pointFrom);
		Debug.DrawLine (pointFrom, pointTo, debugDrawColor, 10f);
		if (lineProto != null) {
			GameObject go = Instantiate (lineProto) as GameObject;
			go.transform.position = pf;
			go.transform.LookAt (pt);
			go.transform.localScale = new Vector3 (1f, 1f, (pt - pf).magnitude);
			if (lines == null) {
				lines = new List<GameObject> ();
			}
			lines.Add (go);
			go.transform.parent = transform;
		}		
	}
	
	
	/// <summary>
	/// Creates two nodes that are each other's only neighbour and returns the first one.
	/// </summary>
	Node createLoopNode (Vector3 p1, string name1, Vector3 p2, string name2)
	{
		Node n2 = new Node (p2);
		Node n1 = new Node (p1, new Node[]{ n2 });
		n2.nodes = new Node[]{ n1 };
		n1.name = name1;
		n2.name = name2;
		return n1;
	}

	private Node CreateMesh (string[] lineNames, GameObject[] objNodes)
	{	
		List<Node> nodesList = null;
		// Requires at least one child and at least one entry in linesNames. Only the first two
		// indexes of each entry are used.
		string last = objNodes [objNodes.Length - 1].name;
		for (int j = 0; j < lineNames.Length; j++) {
			int[] indexes = getIndexes (linesNames [j]);
			GameObject go1 = getObjNode (indexes [0]);
			GameObject go2 = getObjNode (indexes [1]);
			go1.transform.parent = transform;
			go2.transform.parent = transform;
			Vector3 point1 = isLocal ? go1.transform.localPosition : go1.transform.position;
			Vector3 point2 = isLocal ? go2.transform.localPosition : go2.transform.position;
			Node n1 = null;
			Node n2 = null;			
			//ADD NODES
			if (nodesList != null) {
				foreach (Node n in nodesList) {
					if (n.point == point1) {
						n2 = n;
					}
					if (n.point == point2) {
						n1 = n;
					}
				}
				if (n1 == null) {
					n1 = new Node (point2, go2.name);					
				}
				if (n2 == null) {
					n2 = new Node (point1, go1.name);					
					nodesList.Add (n2);
				}				
				n2.addNode (n1);
				n1.addNode (n2);
			} else {
				nodesList = new List<Node> ();
				n2 = new Node (point1, go1.name);
				n1 = new Node (point2, go2.name);
				n2.addNode (n1);
				n1.addNode (n2);
				nodesList.Add (n2);
			}
		}		
		// lastNode ends up as the node named like the final child in sorted order, or stays unset
		// if no node has that name.
		Node allNodes = buildNodes (nodesList);				
		//FIND NODE		
		foreach (Node n in allNodes.getNodeList()) {			
			if (n.name == last) {
				lastNode = n;
			}			
		}
		Vector3[] linePoints = allNodes.collectLines ();
		// collectLines yields a flat array of endpoint pairs, so each step draws element 2i to
		// element 2i+1.
		for (int i = 0; i < linePoints.Length / 2f; i++) {
			outLine (linePoints [i * 2], linePoints [i * 2 + 1]);
		}
		return allNodes;
	}

	/// <summary>
	/// Splits only on '-', and needs at least two parts. It returns whichever named nodes exist, or
	/// null if none exist.
	/// </summary>
	public List<Node> GetNodes (string lineName)
	{
		if (lineName != null && nodes != null) {
			string[] names = lineName.Split ('-');
			if (names != null && names.Length > 1) {
				List<Node> list = new List<Node> ();
				foreach (string name in names) {
					Node n = nodes.GetNode(name);					
					if (n != null) {
						list.Add (n);
					}
				}
				if (list != null && list.Count > 0) {
					return list;		
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Deduplicates by position: when a node at the same point is already listed, its neighbours
	/// are merged into that node and the new instance is dropped.
	/// </summary>
	List<Node> addNode (List<Node> list, Node node)
	{
		Node exist = null;
		if (list.Count > 0) {
			for (int i = 0; i < list.Count && exist == null; i++) {
				Node n = list [i];
				if (n.point == node.point) {
					exist = n;
				}
			}
		}
		if (exist != null) {
			exist.addNodes (node.nodes);
		} else {
			list.Add (node);
		}	
		return list;
	}

	Node buildNodes (List<Node> nodeList)
	{		
		List<Node> all = new List<Node>();
		for (int i = 0; i < nodeList.Count; i++) {
			if (nodeList[i] != null) {
				Node node = nodeList [i];
				addNode (all, node);
				for (int j = 0; j < node.nodes.Length; j++) {
					addNode (all, node.nodes[j]);
				}
			}
		}
		// Duplicate instances at one position may still be held as neighbours, so every neighbour
		// reference is replaced with the kept node at the same point; this keeps one instance per
		// position.
		for (int i = 0; i < all.Count; i++) {
			Node node = all [i];
			for (int j = 0; j < node.nodes.Length; j++) {
				for (int k = 0; k < all.Count; k++) {
					Node n = all [k];
					if (node.nodes [j].point == n.point) {
						node.nodes [j] = n;
					}
				}
			}
		}
		// The first kept node, from the first line, becomes the entry point that the rest of this
		// class queries.
		return all[0];
	}
}

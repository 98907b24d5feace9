// Stand-in for the Unity engine: Transform (hierarchy, local/world position, rotation, scale) and RectTransform.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		public Vector3 position
		{
			get { return parentT == null ? lp : parentT.TransformPoint(lp); }
			set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? lr : parentT.rotation * lr; }
			set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		/// <summary>Product of the local scales up the chain (rotation ignored, as Unity's approximation).</summary>
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;
		public Matrix4x4 localToWorldMatrix
			=> parentT == null ? Matrix4x4.TRS(lp, lr, ls) : parentT.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public void Rotate(float x, float y, float z) => lr = lr * Quaternion.Euler(x, y, z);
		public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}

		// ---- hierarchy ------------------------------------------------------------------------------
		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub, where
		/// Unity throws a UnityException about the child being out of bounds.
		/// </summary>
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		public void SetParent(Transform p) => SetParent(p, true);
		/// <summary>Keeps the world position, rotation and scale unless told not to; activity changes call OnEnable/OnDisable.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 s = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
			}
			Host.Sync(gameObject);
		}
		/// <summary>Path of child names ("a/b"); inactive children are found too.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}

		/// <summary>Hands the place in the hierarchy over to a replacing transform (AddComponent&lt;RectTransform&gt;).</summary>
		internal void MoveTo(Transform r)
		{
			r.lp = lp; r.lr = lr; r.ls = ls; r.parentT = parentT; r.children = children;
			if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = r;
			foreach (Transform c in children) c.parentT = r;
			children = new List<Transform>();
			parentT = null;
			destroyed = true;
		}
	}

	/// <summary>UI transform with anchors and pivot at the centre, so anchoredPosition is the local x, y.</summary>
	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// A plain field in this stub: setting it resizes nothing and nothing reads it, unlike
		/// Unity, where sizeDelta is a property that changes the rect.
		/// </summary>
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}

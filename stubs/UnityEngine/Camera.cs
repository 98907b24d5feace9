// Stand-in for the Unity engine: Camera (main, orthographic or perspective projection over the full Screen).
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		float aspectSet = -1;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

		public float aspect { get => aspectSet > 0 ? aspectSet : (float)Screen.width / Screen.height; set => aspectSet = value; }

		/// <summary>Half the view height at distance z in front of the camera.</summary>
		float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		/// <summary>Screen pixels (z = distance from the camera) to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			var local = new Vector3((position.x / Screen.width * 2 - 1) * h * aspect, (position.y / Screen.height * 2 - 1) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>World to screen pixels; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(l.z);
			return new Vector3((l.x / (h * aspect) + 1) * 0.5f * Screen.width, (l.y / h + 1) * 0.5f * Screen.height, l.z);
		}

		/// <summary>From the near plane, along the view (orthographic) or away from the eye (perspective).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}
}

// Stand-in for the Unity engine: Canvas, UnityEngine.UI (Graphic, Text, Image, RawImage), UnityEngine.Events, UnityEngine.EventSystems.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>Nothing is drawn; the scripts only look the component up.</summary>
	public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>A call set in a prefab (On Click): a public method with no arguments on a target object.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
	}

	/// <summary>The persistent calls, which a clone copies (targets inside the cloned tree point to the clones), then the
	/// listeners added at run time, which a clone starts without.</summary>
	[Serializable]
	public class UnityEvent
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke()
		{
			foreach (PersistentCall p in persistentCalls.ToArray())
				if (p.target) p.target.GetType().GetMethod(p.methodName, Type.EmptyTypes).Invoke(p.target, null);
			foreach (UnityAction a in calls.ToArray()) a();
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>No UI events are raised; ROOT only counts and parents these.</summary>
	public class EventSystem : MonoBehaviour { }
}

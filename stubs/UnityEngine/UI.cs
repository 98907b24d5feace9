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

	/// <summary>Listeners added at run time; a clone starts with none.</summary>
	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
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

	/// <summary>Clicks come from code or a test: onClick.Invoke().</summary>
}

namespace UnityEngine.EventSystems
{
	/// <summary>No UI events are raised; ROOT only counts and parents these.</summary>
	public class EventSystem : MonoBehaviour { }
}

// Stand-in for the Unity engine: coroutines and the things they can yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>Yielding one waits while keepWaiting is true (checked once a frame).</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	/// <summary>A running routine: a stack of iterators (a yielded IEnumerator runs nested) and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal bool done;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		int frame;
		float until;

		internal Coroutine(MonoBehaviour owner, IEnumerator root)
		{
			this.owner = owner; this.root = root;
			stack.Push(root);
		}

		/// <summary>Whether the routine may go on in this pass: never in the frame it yielded, except after WaitForEndOfFrame.</summary>
		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= frame) return false;
			if (wait is WaitForSeconds) return Time.time >= until;
			if (wait is Coroutine c) return c.done;
			if (wait is AsyncOperation op) return op.isDone;
			return true;
		}

		/// <summary>Runs the routine to its next wait.</summary>
		internal void Advance()
		{
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Host.LogException(e); done = true; return; }
				if (done) return;
				if (!more) { stack.Pop(); continue; }
				wait = top.Current;
				frame = Time.frameCount;
				if (wait is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (wait is WaitForSeconds w) until = Time.time + w.seconds;
				return;
			}
			done = true;
		}
	}
}

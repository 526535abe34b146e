// Stand-in for the Unity engine's MonoBehaviour and its yield instructions: script callbacks found
// by name, coroutines and Invoke, run by the engine's frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal List<Coroutine> coroutines = new List<Coroutine>();
		internal List<Engine.Invocation> invocations = new List<Engine.Invocation>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			object result = Messages.CallMethod(this, methodName, null, false, true);
			return result as Coroutine;
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return Messages.CallMethod(this, methodName, value, true, true) as Coroutine;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Stop();
			}
		}

		public void Invoke(string methodName, float time)
		{
			invocations.Add(new Engine.Invocation(this, methodName, time));
		}

		public void CancelInvoke()
		{
			invocations.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			invocations.RemoveAll(i => i.methodName == methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return invocations.Exists(i => i.methodName == methodName);
		}

		public bool IsInvoking()
		{
			return invocations.Count > 0;
		}

		internal override void EngineAwake()
		{
			Messages.CallScript(this, "Awake");
		}

		internal override void EngineEnable()
		{
			Messages.CallScript(this, "OnEnable");
		}

		internal override void EngineDisable()
		{
			Messages.CallScript(this, "OnDisable");
		}

		internal override void EngineDestroy()
		{
			Messages.CallScript(this, "OnDestroy");
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal bool done;
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float waitUntil;
		int notBeforeFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		/// <summary>Whether the coroutine resumes in this phase of the frame.</summary>
		internal bool Ready(Engine.Phase phase)
		{
			if (done || Time.frameCount < notBeforeFrame)
			{
				return false;
			}
			if (waitingFor is WaitForEndOfFrame)
			{
				return phase == Engine.Phase.EndOfFrame;
			}
			if (phase != Engine.Phase.Update)
			{
				return false;
			}
			if (waitingFor is WaitForSeconds)
			{
				return Time.time >= waitUntil;
			}
			if (waitingFor is Coroutine)
			{
				return ((Coroutine)waitingFor).done;
			}
			if (waitingFor is AsyncOperation)
			{
				return ((AsyncOperation)waitingFor).isDone;
			}
			return true;
		}

		internal void Step()
		{
			while (!done)
			{
				if (!owner || !owner.gameObject.activeInHierarchy)
				{
					Stop();
					return;
				}
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					stack.Push((IEnumerator)current);
					continue;
				}
				waitingFor = current;
				notBeforeFrame = Time.frameCount + 1;
				if (current is WaitForSeconds)
				{
					waitUntil = Time.time + ((WaitForSeconds)current).seconds;
				}
				else if (current is WaitForEndOfFrame)
				{
					notBeforeFrame = Time.frameCount;
				}
				return;
			}
		}
	}

	/// <summary>A level load under way; it completes at the end of a later frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool doneField;
		internal float progressField;

		public bool allowSceneActivation = true;

		public bool isDone
		{
			get { return doneField; }
		}

		public float progress
		{
			get { return progressField; }
		}
	}
}

// Stand-in for Unity's MonoBehaviour, coroutines and their yield instructions, Invoke and the
// message calls (Awake, Start, Update, ... found by name through reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.Invocation> invokes = new List<Engine.Invocation>();
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1) ?? Messages.Find(GetType(), methodName, 1);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			var co = StartCoroutine(routine);
			co.methodName = methodName;
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.ToArray()) if (c.root == routine) c.Stop(); }
		public void StopCoroutine(string methodName) { foreach (var c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { invokes.Add(new Engine.Invocation { method = methodName, at = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add(new Engine.Invocation { method = methodName, at = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
		public bool IsInvoking() { return invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return invokes.Exists(i => i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> doneWhen = () => true;
		/// <summary>
		/// allowSceneActivation is never read here, so setting it to false holds nothing back; in
		/// Unity it keeps a loaded scene from activating, and isDone stays false until it is set
		/// back to true.
		/// </summary>
		public bool allowSceneActivation = true;
		public int priority;
		public bool isDone { get { return doneWhen(); } }
		/// <summary>
		/// Progress jumps straight from 0 to 1. Unity reports fractions of the load as it goes,
		/// stopping at 0.9 while activation is held.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	/// <summary>A running coroutine: a stack of nested enumerators, resumed by the engine's frame loop.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal float resumeAt;
		internal int frame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		/// <summary>True when what the coroutine waits for is over in this phase of the frame.</summary>
		internal bool Ready(bool endOfFrame)
		{
			switch (waiting)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= resumeAt;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				// As in Unity, a coroutine that yields null or a WWW is resumed no earlier than the next frame.
				case WWW www: return Time.frameCount > frame && !www.keepWaiting;
				case CustomYieldInstruction y: return !y.keepWaiting;
				default: return !endOfFrame && Time.frameCount > frame;
			}
		}

		internal void Step()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				waiting = y;
				frame = Time.frameCount;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				if (y is Coroutine c && c.done) continue;
				return;
			}
		}
	}

	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name, int args)
		{
			var key = (type, name, args);
			if (cache.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(All))
					if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethod) { found = m; break; }
			return cache[key] = found;
		}

		/// <summary>Calls a message by name with no argument or one; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Send(Component c, string name, object arg, bool withArg)
		{
			var m = withArg && arg != null ? Find(c.GetType(), name, 1) ?? Find(c.GetType(), name, 0) : Find(c.GetType(), name, 0) ?? (withArg ? Find(c.GetType(), name, 1) : null);
			if (m == null) return false;
			object result;
			try
			{
				var ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1) args = new[] { Convert(arg, ps[0].ParameterType) };
				result = m.Invoke(c, args);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
			if (result is IEnumerator routine && c is MonoBehaviour mb && c.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			return true;
		}

		static object Convert(object arg, Type t)
		{
			if (arg == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(arg)) return arg;
			if (t.IsEnum) return Enum.ToObject(t, System.Convert.ToInt32(arg));
			return System.Convert.ChangeType(arg, t, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}

// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and
// persistent (inspector-wired) calls, which the start's scene and prefab builds add with UnityEventTools.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners are not serialized, so Instantiate leaves them behind as Unity does.
		private readonly List<Delegate> calls = new List<Delegate>();

		protected void AddCall(Delegate call) { calls.Add(call); }
		protected void RemoveCall(Delegate call) { calls.RemoveAll(c => c.Equals(call)); }
		// A snapshot, so listeners added or removed while invoking take effect next time; listeners
		// whose target object was destroyed are skipped, as in Unity.
		protected List<T> Calls<T>() where T : Delegate
		{
			var live = new List<T>();
			foreach (var c in calls.ToArray()) if (!(c.Target is Object o) || o != null) live.Add((T)c);
			return live;
		}
		public void RemoveAllListeners() { calls.Clear(); }

		// Persistent calls are serialized (target, method name, a string argument set in the inspector, or none, or no
		// arguments at all for a void method), so Instantiate copies them with targets remapped.
		[Serializable] private class PersistentCall { public Object target; public string method, argument; public bool isVoid; }
		[SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		internal void AddPersistentCall(Delegate call, string argument = null, bool isVoid = false) { m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, method = call.Method.Name, argument = argument, isVoid = isVoid }); }
		public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
		// Persistent calls run before runtime listeners, as in Unity.
		protected void InvokePersistent(params object[] args)
		{
			foreach (var p in m_PersistentCalls.ToArray())
			{
				var a = p.argument != null ? new object[] { p.argument } : p.isVoid ? new object[0] : args;
				if (p.target != null)
					p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.First(m => m.Name == p.method && m.GetParameters().Length == a.Length).Invoke(p.target, a);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { InvokePersistent(); foreach (var c in Calls<UnityAction>()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (var c in Calls<UnityAction<T0>>()) c(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (var c in Calls<UnityAction<T0, T1>>()) c(arg0, arg1); }
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	// Stand-in for the editor's UnityEventTools: how a scene or prefab gets its inspector-wired calls.
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent e, UnityAction call) { e.AddPersistentCall(call); }
		public static void AddPersistentListener<T0>(UnityEvent<T0> e, UnityAction<T0> call) { e.AddPersistentCall(call); }
		public static void AddPersistentListener<T0, T1>(UnityEvent<T0, T1> e, UnityAction<T0, T1> call) { e.AddPersistentCall(call); }
		public static void AddVoidPersistentListener(UnityEventBase e, UnityAction call) { e.AddPersistentCall(call, isVoid: true); }
		public static void AddStringPersistentListener(UnityEventBase e, UnityAction<string> call, string argument) { e.AddPersistentCall(call, argument); }
	}
}

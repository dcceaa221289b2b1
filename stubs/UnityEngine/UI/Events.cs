// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
// Persistent (inspector-wired) calls come only from scenes and prefabs, which do not exist here.
using System;
using System.Collections.Generic;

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
		public int GetPersistentEventCount() { return 0; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { foreach (var c in Calls<UnityAction>()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { foreach (var c in Calls<UnityAction<T0>>()) c(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls<UnityAction<T0, T1>>()) c(arg0, arg1); }
	}
}

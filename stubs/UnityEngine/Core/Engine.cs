// Stand-in for the Unity player loop: the registry of live objects, component lifecycle (Awake,
// OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnLevelWasLoaded), coroutines, Invoke,
// deferred Destroy and scene loading from the scene list that the start registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal sealed class Invocation { public string method; public float at, repeat; }

		static List<GameObject> objects = new List<GameObject>();
		static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string activeScene = "", pendingScene;
		internal static int activeSceneIndex;
		/// <summary>While a scene is built, Awake waits until every object of the scene exists.</summary>
		internal static List<Component> building;
		static int order;

		internal static void Register(GameObject go)
		{
			go.order = ++order;
			objects.Add(go);
		}
		internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed && !g.isAsset).ToArray(); }

		internal static void Reset()
		{
			// As when the player quits: live objects get OnDisable/OnDestroy (the game clears its static state there).
			foreach (var go in Live().Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
			foreach (var go in objects.ToArray())
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			objects = new List<GameObject>();
			pendingDestroy.Clear();
			activeScene = ""; pendingScene = null;
		}

		/// <summary>Puts a component on an object without its messages (the caller runs them).</summary>
		internal static Component Attach(GameObject go, Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 == typeof(RectTransform) && !(go.transform is RectTransform)) MakeRect(go);
				else if (!typeof(Transform).IsAssignableFrom(req.m_Type0) && go.components.All(c => !req.m_Type0.IsInstanceOfType(c))) go.AddComponent(req.m_Type0);
			}
			if (type == typeof(RectTransform)) { MakeRect(go); return go.transform; }
			var comp = (Component)Activator.CreateInstance(type, true);
			comp.go = go;
			go.components.Add(comp);
			return comp;
		}

		static void MakeRect(GameObject go)
		{
			var old = go.transform;
			var rt = new RectTransform { go = go };
			rt.CopyFrom(old);
			rt.parentT = old.parentT;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			foreach (var c in old.children) { c.parentT = rt; rt.children.Add(c); }
			go.components[0] = rt;
		}

		/// <summary>Awake and OnEnable of a new component, now or once its object is first active.</summary>
		internal static void Added(Component c)
		{
			if (c.gameObject.isAsset) return;
			if (building != null) { building.Add(c); return; }
			if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, "Awake", null, false); }
			if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy && !mb.destroyed)
			{
				mb.onEnableCalled = true;
				Messages.Send(mb, "OnEnable", null, false);
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Messages.Send(mb, "OnDisable", null, false);
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (building != null || go.isAsset) return;
			foreach (var mb in Subtree(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
			{
				if (nowActive) { if (mb.gameObject.activeInHierarchy) Wake(mb); }
				else { Sleep(mb); foreach (var co in mb.coroutines.ToArray()) co.Stop(); }
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || building != null) return;
			if (mb.enabled) Wake(mb); else Sleep(mb);
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (var child in go.transform.children.ToArray())
				foreach (var g in Subtree(child.gameObject)) yield return g;
		}

		internal static void ScheduleDestroy(Object obj, float at) { pendingDestroy.Add((obj, at)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				var all = Subtree(go).ToList();
				foreach (var g in all) foreach (var mb in g.components.OfType<MonoBehaviour>()) Sleep(mb);
				foreach (var g in all) foreach (var c in g.components.ToArray()) Kill(c);
				foreach (var g in all) g.destroyed = true;
				go.transform.parentT?.children.Remove(go.transform);
				objects.RemoveAll(g => g.destroyed);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb) Sleep(mb);
				Kill(c);
				c.gameObject.components.Remove(c);
			}
			else if (!(obj is Transform)) obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				foreach (var co in mb.coroutines.ToArray()) co.Stop();
				mb.invokes.Clear();
				if (mb.awoken) Messages.Send(mb, "OnDestroy", null, false);
			}
			c.destroyed = true;
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
		}

		internal static void Frame()
		{
			Network.WaitPending();
			Time.Advance(Host.FrameStep);
			foreach (var mb in Behaviours())
				if (!mb.started && mb.enabled && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					mb.started = true;
					Messages.Send(mb, "Start", null, false);
				}
			// Physics and trigger messages run once per frame here and no FixedUpdate is sent,
			// while Unity steps them on its fixed timestep before Update.
			Physics2D.Step();
			foreach (var mb in Behaviours())
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, "Update", null, false);
			RunInvokes();
			RunCoroutines(false);
			foreach (var mb in Behaviours())
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Send(mb, "LateUpdate", null, false);
			RunCoroutines(true);
			foreach (var d in pendingDestroy.Where(d => d.at <= Time.time).ToArray())
			{
				pendingDestroy.Remove(d);
				DestroyNow(d.obj);
			}
			if (pendingScene != null)
			{
				var name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		static void RunInvokes()
		{
			foreach (var mb in Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
				foreach (var inv in mb.invokes.ToArray())
				{
					if (inv.at > Time.time || mb.destroyed) continue;
					if (inv.repeat > 0) inv.at += inv.repeat; else mb.invokes.Remove(inv);
					Messages.Send(mb, inv.method, null, false);
				}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var mb in Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
				foreach (var co in mb.coroutines.ToArray())
					if (!co.done && !mb.destroyed && co.Ready(endOfFrame)) co.Step();
		}

		internal static void LoadScene(string name)
		{
			// Unity logs an error and loads nothing for a scene missing from the build list
			// instead of throwing.
			if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Scene '" + name + "' is not in the scene list");
			bool first = activeScene == "";
			foreach (var go in Live().Where(g => g.transform.parent == null && !g.persistent).ToArray()) DestroyNow(go);
			pendingDestroy.RemoveAll(d => d.obj.destroyed);
			activeScene = name;
			activeSceneIndex = Host.SceneIndex(name);
			Time.levelStart = Time.time;
			var made = new List<Component>();
			int firstNew = order;
			building = made;
			try
			{
				build();
				foreach (var go in objects.Where(g => g.order > firstNew && !g.isAsset).ToArray())
				{
					// Every object the scene builds gets a RectTransform here, which in Unity only
					// UI objects carry.
					if (!(go.transform is RectTransform)) MakeRect(go);
					// Null serialized object fields get blank placeholders, some of them new child
					// objects, where in Unity an unassigned reference simply stays null.
					foreach (var c in go.components.OfType<MonoBehaviour>().ToArray()) Placeholders.Fill(c, 0);
				}
			}
			finally { building = null; }
			Awaken(made);
			if (!first)
				foreach (var mb in Behaviours()) Messages.Send(mb, "OnLevelWasLoaded", activeSceneIndex, true);
		}

		internal static void Awaken(IEnumerable<Component> components)
		{
			foreach (var c in components.OfType<MonoBehaviour>().ToArray())
				if (c.gameObject.activeInHierarchy) Wake(c);
		}
	}

	/// <summary>Blank placeholders for what scenes, prefabs and art held.</summary>
	internal static class Placeholders
	{
		internal static bool IsGameType(Type t) { return t.Assembly != typeof(Object).Assembly; }

		internal static IEnumerable<FieldInfo> SerializedFields(Type type, Type stopAt)
		{
			// Unlike Unity's serializer, the field's type is not checked, so public fields of
			// types Unity cannot serialize, such as Dictionary or delegates, are included.
			for (var t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.Name.Contains("<"))
						yield return f;
		}

		/// <summary>Fills a game component's null serialized Object fields with blank placeholders.</summary>
		internal static void Fill(Component c, int depth)
		{
			if (!IsGameType(c.GetType()) || depth > 3) return;
			foreach (var f in SerializedFields(c.GetType(), typeof(MonoBehaviour)))
			{
				var ft = f.FieldType;
				if (typeof(Object).IsAssignableFrom(ft))
				{
					if (f.GetValue(c) as Object == null) f.SetValue(c, Make(ft, f.Name, c, depth));
				}
				else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
				{
					var arr = (Array)f.GetValue(c);
					if (arr == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else for (int i = 0; i < arr.Length; i++)
						if (arr.GetValue(i) as Object == null) arr.SetValue(Make(ft.GetElementType(), f.Name + i, c, depth), i);
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null)
					f.SetValue(c, Activator.CreateInstance(ft));
			}
		}

		static Object Make(Type t, string name, Component owner, int depth)
		{
			if (t.IsAbstract && t != typeof(Object) || t.IsInterface) return null;
			if (t == typeof(Object)) t = typeof(GameObject);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var go = new GameObject(name, true) { isBlank = true, isAsset = owner.gameObject.isAsset };
				go.transform.SetParent(owner.transform, false);
				if (t == typeof(GameObject)) return go;
				if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
				var c = Engine.Attach(go, t);
				Fill(c, depth + 1);
				Engine.Added(c);
				return c;
			}
			return Blank(t, name);
		}

		/// <summary>A blank asset (Sprite, AudioClip, prefab GameObject, ...) of the asked type and name.</summary>
		internal static Object Blank(Type t, string name, Action<GameObject> prefab = null)
		{
			if (prefab != null || t == typeof(GameObject) || t == typeof(Object) || typeof(Component).IsAssignableFrom(t))
			{
				var asset = new GameObject(name, true) { isBlank = true, isAsset = true };
				prefab?.Invoke(asset);
				if (t == typeof(GameObject) || t == typeof(Object)) return asset;
				if (prefab != null) return asset.GetComponent(t);
				return typeof(Transform).IsAssignableFrom(t) ? asset.transform : Engine.Attach(asset, t);
			}
			var o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			o.isBlank = true;
			return o;
		}
	}
}

// Stand-in for Unity's Object.Instantiate: copies a hierarchy the way Unity's serializer does (public and
// [SerializeField] fields, [Serializable] classes, lists and arrays deep; references into the copy remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> at)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(), typeof(Object));
				copy.name = original.name + "(Clone)";
				copy.isBlank = original.isBlank;
				return copy;
			}
			var map = new Dictionary<object, object>();
			var made = new List<Component>();
			var root = CopyTree(go, map, made);
			root.name = go.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, pair.Value, map, c is MonoBehaviour ? typeof(MonoBehaviour) : typeof(Component));
			if (parent != null) root.transform.SetParent(parent, worldStays);
			if (at != null) { root.transform.position = at.Item1; root.transform.rotation = at.Item2; }
			if (Engine.building != null) Engine.building.AddRange(made);
			else Engine.Awaken(made);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<Component> made)
		{
			var dst = new GameObject(src.name, src.transform is RectTransform) { isBlank = src.isBlank, tag = src.tag, layer = src.layer };
			dst.active = src.active;
			map[src] = dst;
			dst.transform.CopyFrom(src.transform);
			map[src.transform] = dst.transform;
			foreach (var c in src.components.Skip(1))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = dst;
				dst.components.Add(copy);
				map[c] = copy;
				made.Add(copy);
			}
			foreach (var child in src.transform.children)
			{
				var cc = CopyTree(child.gameObject, map, made);
				cc.transform.parentT = dst.transform;
				dst.transform.children.Add(cc.transform);
			}
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, Type stopAt)
		{
			foreach (var f in Placeholders.SerializedFields(src.GetType(), stopAt))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
			if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
		}

		static object CopyValue(object v, Type declared, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			// A delegate is passed to the copy as the same instance here, while Unity does not
			// serialize delegates at all.
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || v is Delegate) return v;
			if (v is Array arr)
			{
				var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) list.Add(CopyValue(e, t.GetGenericArguments()[0], map));
				return list;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				var copy = Activator.CreateInstance(t, true);
				CopyFields(v, copy, map, typeof(object));
				return copy;
			}
			// Any other reference, such as a Dictionary or a class without [Serializable], is
			// shared with the original in this stub; Unity does not serialize those, so its copy
			// keeps what the constructor gave.
			return v;
		}
	}
}

// Part of the engine stand-in: Instantiate's copy (serialized fields copied, references inside the
// copied hierarchy pointed at the copy, "(Clone)" names) and Unity's rule that a serialized array,
// list, string or [Serializable] class field is never left null on a loaded component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original is Component oc ? oc.gameObject : original as GameObject;
			if (srcRoot == null) return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = null;
			Engine.Build(() =>
			{
				root = CloneTree(srcRoot, map);
				root.name = srcRoot.name + "(Clone)";
				if (parent != null) root.tr.SetParent(parent, worldPositionStays);
				if (position.HasValue) root.tr.position = position.Value;
				if (rotation.HasValue) root.tr.rotation = rotation.Value;
				foreach (KeyValuePair<Object, Object> p in map.ToList())
					if (p.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)p.Value, map, true);
			});
			return original is Component ? map[original] : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			g.activeSelfValue = src.activeSelf;
			g.tag = src.tag; g.layer = src.layer; g.isStatic = src.isStatic;
			if (src.tr is RectTransform sr) { g.tr.MakeRect(); RectTransform r = (RectTransform)g.tr; r.sizeDelta = sr.sizeDelta; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; }
			g.tr.localPosition = src.tr.localPosition; g.tr.localRotation = src.tr.localRotation; g.tr.localScale = src.tr.localScale;
			map[src] = g; map[src.tr] = g.tr;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.tr.children)
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.tr.parentT = g.tr; g.tr.children.Add(cg.tr);
			}
			// Components join the engine once the tree is whole, so Awake sees the copied fields.
			foreach (Component c in g.components) if (!(c is Transform)) Engine.ComponentAdded(c);
			return g;
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<Object, Object>(), false);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Copies what Unity would serialize; the stand-ins' own types (UnityEngine namespaces) copy all fields.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool component)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool all = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsStatic || f.IsLiteral) continue;
					if (t == typeof(Object) && f.Name != "objName") continue;
					if (t == typeof(Component) || t == typeof(Transform)) continue;
					if (!all && !IsSerialized(f)) continue;
					f.SetValue(dst, Copy(f.GetValue(src), map, 0, all));
				}
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth, bool all)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			Type t = v.GetType();
			// A listener on an object inside the copy (a prefab's button wired to its own script) calls the copy's.
			if (v is Delegate d) return d.Target is Object dt && map.TryGetValue(dt, out Object nt) ? Delegate.CreateDelegate(t, nt, d.Method) : v;
			if (t.IsValueType || v is string || v is Type) return v;
			if (depth > 7) return v;
			if (v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1, all), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) r.Add(Copy(e, map, depth + 1, all));
				return r;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false))
			{
				object r;
				try { r = Activator.CreateInstance(t, true); } catch (MissingMethodException) { return v; }
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(Fields))
						if (!f.IsStatic && !f.IsLiteral) f.SetValue(r, Copy(f.GetValue(v), map, depth + 1, all));
				return r;
			}
			return v;
		}

		internal static bool IsSerialized(FieldInfo f) =>
			!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			// A list of lists or of arrays, or an array of lists, counts as serialized in this
			// stub, so Instantiate copies it and FillNulls fills it; Unity serializes no such
			// nested collection.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
		}

		/// <summary>A serialized array, list, string or [Serializable] class field that is null gets an empty value, as Unity's loader gives.</summary>
		internal static void FillNulls(object obj, int depth = 0)
		{
			if (depth > 6) return;
			for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) continue;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsStatic || f.IsLiteral || !IsSerialized(f)) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(obj);
					if (v != null)
					{
						if (!ft.IsValueType && !(v is string) && !(v is IList) && ft.IsDefined(typeof(SerializableAttribute), false)) FillNulls(v, depth + 1);
						continue;
					}
					if (ft == typeof(string)) f.SetValue(obj, "");
					else if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType) f.SetValue(obj, Activator.CreateInstance(ft));
					else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						object n = Activator.CreateInstance(ft, true);
						f.SetValue(obj, n);
						FillNulls(n, depth + 1);
					}
				}
			}
		}
	}
}

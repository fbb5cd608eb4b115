// Stand-in for the Unity engine (its serialization): Instantiate's copy of objects and their saved fields,
// and the building of prefabs from the asset folder's JSON files.
//
// Prefab file "<path>.prefab.json" (every key may be left out):
// { "name": "Root", "tag": "Untagged", "layer": 0, "active": true,
//   "position": {"x":0,"y":0,"z":0}, "rotation": {"x":0,"y":0,"z":0} (local Euler angles), "scale": {"x":1,"y":1,"z":1},
//   "components": [ { "type": "ClassName", "enabled": true, "fields": { "fieldOrProperty": value, ... } } ],
//   "children": [ { ...an object as above... } ] }
// A value is JSON for numbers, strings, enums (name or number), arrays and lists, and objects for structs and
// serializable classes ({"x":1,"y":2,"z":3}); a reference to an engine object is {"ref": "Child/Grandchild"}
// (an object of this prefab by path from the root, "" for the root; a component field gets that object's
// component of the field's type, or of "component": "ClassName") or {"asset": "Resources/Path"} (loaded
// with Resources.Load).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		// ---- Instantiate ----

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject go = comp != null ? comp.gameObject : original as GameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (go == null)
			{
				// An asset (material, data object...): a new object with the same fields.
				Object copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyHierarchy(go, null, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			root.name = go.name + "(Clone)";
			root.transform.localPosition = place ? position : go.transform.position;
			root.transform.localRotation = place ? rotation : go.transform.rotation;
			Activate(root);
			return comp != null ? (Object)map[comp] : root;
		}

		// A built (not live) object joins the scene: registered, and its scripts woken where active.
		internal static void Activate(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			AddAll(root, all);
			foreach (GameObject o in all)
			{
				o.m_Live = true;
				EngineLoop.Register(o);
			}
			if (root.activeInHierarchy) EngineLoop.ActiveChanged(root, true);
		}

		static void AddAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_Children) AddAll(child.gameObject, list);
		}

		static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null) dst.transform.SetParentRaw(parent);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component n = (Component)New(c.GetType());
				n.gameObject = dst;
				dst.m_Components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.m_Children) CopyHierarchy(child.gameObject, dst.transform, map, pairs);
			return dst;
		}

		static object New(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		// Copies the saved fields: for the game's classes those Unity saves (public or [SerializeField], of a
		// savable type), for the stand-ins' own classes all but delegates. References to objects of the copied
		// hierarchy are turned to their copies.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
				if (t == typeof(Behaviour)) { ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled; continue; }
				bool engine = t.Assembly == s_Engine;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsInitOnly && !engine) continue;
					if (engine ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !IsSaved(f)) continue;
					object v = f.GetValue(src);
					v = engine ? CopyAny(v, map) : CopySaved(v, f.FieldType, map, 0);
					f.SetValue(dst, v);
				}
			}
		}

		internal static bool IsSaved(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSavedType(f.FieldType, true);
		}

		static bool IsSavedType(Type t, bool collection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			if (t.IsArray) return collection && t.GetArrayRank() == 1 && IsSavedType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return collection && IsSavedType(t.GetGenericArguments()[0], false);
			return IsSavedClass(t);
		}

		static bool IsSavedClass(Type t)
		{
			return t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !t.IsInterface && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.") && !typeof(Delegate).IsAssignableFrom(t);
		}

		// Unity's copy of a saved value: objects remapped, lists and savable classes copied, a missing
		// string, list or class value made blank.
		static object CopySaved(object v, Type type, Dictionary<object, object> map, int depth)
		{
			if (v == null) return Blank(type, depth);
			Object o = v as Object;
			if (o != null) { object m; return map.TryGetValue(o, out m) ? m : o; }
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType && type.Namespace == "UnityEngine") return v;
			if (type.IsArray)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopySaved(a.GetValue(i), type.GetElementType(), map, depth + 1), i);
				return n;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList a = (IList)v;
				IList n = (IList)Activator.CreateInstance(type);
				Type e = type.GetGenericArguments()[0];
				foreach (object x in a) n.Add(CopySaved(x, e, map, depth + 1));
				return n;
			}
			// Nesting is cut off after depth 7 here, with arrays and lists each counting as a
			// level; Unity allows 10 levels.
			if (depth > 7) return null;
			object copy = New(v.GetType());
			for (Type t = v.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (IsSaved(f)) f.SetValue(copy, CopySaved(f.GetValue(v), f.FieldType, map, depth + 1));
				}
			}
			return copy;
		}

		static object Blank(Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (depth > 7 || type.IsValueType || typeof(Object).IsAssignableFrom(type) || !IsSavedClass(type)) return null;
			object n = New(type);
			FillBlanks(n, depth + 1);
			return n;
		}

		// Saved fields left null become blank, as after Unity loads an object.
		internal static void FillBlanks(object obj, int depth)
		{
			for (Type t = obj.GetType(); t != null && t.Assembly != s_Engine && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (IsSaved(f) && f.GetValue(obj) == null && !f.FieldType.IsValueType) f.SetValue(obj, Blank(f.FieldType, depth));
				}
			}
		}

		// Deep copy of a stand-in's state: objects remapped, collections and own helper objects copied.
		static object CopyAny(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v is Delegate || v is Type || v is MemberInfo) return v;
			Type type = v.GetType();
			if (type.IsPrimitive || type.IsEnum) return v;
			object m;
			if (!type.IsValueType && map.TryGetValue(v, out m)) return m;
			if (v is Object) return v;
			if (type.IsValueType)
			{
				if (type.Namespace == "UnityEngine" || type.Namespace == "System") return v;
				object box = RuntimeHelpers.GetObjectValue(v);
				CopyAllFields(v, box, map);
				return box;
			}
			if (type.IsArray)
			{
				Array a = (Array)v;
				Array n = (Array)a.Clone();
				map[v] = n;
				if (!type.GetElementType().IsPrimitive)
				{
					for (int i = 0; i < a.Length; i++) n.SetValue(CopyAny(a.GetValue(i), map), i);
				}
				return n;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(type);
				map[v] = n;
				foreach (object x in (IList)v) n.Add(CopyAny(x, map));
				return n;
			}
			if (v is IDictionary && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(type);
				map[v] = n;
				foreach (DictionaryEntry e in (IDictionary)v) n[CopyAny(e.Key, map)] = CopyAny(e.Value, map);
				return n;
			}
			if ((type.Namespace ?? "").StartsWith("System")) return v;
			object c = s_MemberwiseClone.Invoke(v, null);
			map[v] = c;
			CopyAllFields(v, c, map);
			return c;
		}

		static void CopyAllFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(dst, CopyAny(f.GetValue(src), map));
				}
			}
		}

		// ---- prefabs from JSON ----

		internal static GameObject BuildPrefab(JObject json, string defaultName)
		{
			List<KeyValuePair<Component, JObject>> fields = new List<KeyValuePair<Component, JObject>>();
			GameObject root = BuildObject(json, null, defaultName, fields);
			foreach (KeyValuePair<Component, JObject> p in fields) SetFields(p.Key, p.Value, root);
			return root;
		}

		// Sets the named fields (or properties) of a component or data object; references by path look in root.
		internal static void SetFields(object target, JObject fields, GameObject root)
		{
			if (fields != null)
			{
				foreach (JProperty prop in fields.Properties()) SetMember(target, prop.Name, prop.Value, root);
			}
			FillBlanks(target, 0);
		}

		static GameObject BuildObject(JObject j, Transform parent, string defaultName, List<KeyValuePair<Component, JObject>> fields)
		{
			GameObject go = new GameObject((string)j["name"] ?? defaultName, false);
			if (j["tag"] != null) go.tag = (string)j["tag"];
			if (j["layer"] != null) go.layer = (int)j["layer"];
			if (j["active"] != null) go.m_ActiveSelf = (bool)j["active"];
			if (parent != null) go.transform.SetParentRaw(parent);
			if (j["position"] != null) go.transform.localPosition = (Vector3)Convert(j["position"], typeof(Vector3), null);
			if (j["rotation"] != null) go.transform.localRotation = Quaternion.Euler((Vector3)Convert(j["rotation"], typeof(Vector3), null));
			if (j["scale"] != null) go.transform.localScale = (Vector3)Convert(j["scale"], typeof(Vector3), null);
			foreach (JToken ct in (JArray)j["components"] ?? new JArray())
			{
				string typeName = (string)ct["type"];
				Type type = GameObject.FindType(typeName, typeof(Component));
				if (type == null) { Debug.LogError("Prefab " + defaultName + ": no component class '" + typeName + "'"); continue; }
				Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
				if (ct["enabled"] != null && c is Behaviour) ((Behaviour)c).m_Enabled = (bool)ct["enabled"];
				fields.Add(new KeyValuePair<Component, JObject>(c, ct["fields"] as JObject));
			}
			foreach (JToken child in (JArray)j["children"] ?? new JArray()) BuildObject((JObject)child, go.transform, "GameObject", fields);
			return go;
		}

		static void SetMember(object target, string name, JToken value, GameObject root)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Fields);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(name, Fields);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
			}
			Debug.LogError("Prefab: " + target.GetType().Name + " has no field '" + name + "'");
		}

		static object Convert(JToken v, Type type, GameObject root)
		{
			if (v == null || v.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type)) return Reference(v as JObject, type, root);
			if (type.IsArray)
			{
				JArray a = (JArray)v;
				Array n = Array.CreateInstance(type.GetElementType(), a.Count);
				for (int i = 0; i < a.Count; i++) n.SetValue(Convert(a[i], type.GetElementType(), root), i);
				return n;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(type);
				foreach (JToken x in (JArray)v) n.Add(Convert(x, type.GetGenericArguments()[0], root));
				return n;
			}
			JObject o = v as JObject;
			if (o == null || typeof(IDictionary).IsAssignableFrom(type)) return v.ToObject(type);
			object r = New(type);
			foreach (JProperty prop in o.Properties()) SetMember(r, prop.Name, prop.Value, root);
			return r;
		}

		static Object Reference(JObject v, Type type, GameObject root)
		{
			if (v == null) return null;
			if (v["asset"] != null) return Resources.Load((string)v["asset"], type);
			string path = (string)v["ref"] ?? "";
			if (root == null) { Debug.LogError("A reference by path outside a prefab: " + path); return null; }
			Transform t = path == "" ? root.transform : root.transform.Find(path);
			if (t == null) { Debug.LogError("Prefab " + root.name + ": no object '" + path + "'"); return null; }
			if (v["component"] != null) return t.gameObject.GetComponent((string)v["component"]);
			if (typeof(Component).IsAssignableFrom(type)) return t.GetComponent(type);
			return t.gameObject;
		}
	}
}

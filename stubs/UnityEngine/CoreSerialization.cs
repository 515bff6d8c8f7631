// Stand-in for the Unity engine: Unity's serialization rules, shared by Instantiate (cloning) and Resources.Load (JSON assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
	internal static class EngineSerializer
	{
		/// <summary>
		/// Nesting stops at depth 7, unlike Unity, whose serializer allows ten levels.
		/// </summary>
		private const int MaxDepth = 7;
		private static readonly Assembly engine = typeof(Object).Assembly;
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Public or [SerializeField] fields of serializable types (every non-[NonSerialized] field of engine types), base classes too.
		internal static FieldInfo[] Fields(Type type)
		{
			if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						bool visible = t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
						if (visible && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
						{
							list.Add(f);
						}
					}
				}
				fields = list.ToArray();
				fieldCache[type] = fields;
			}
			return fields;
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t == typeof(object))
			{
				return false;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			}
			if (IsList(t))
			{
				// A list of lists or of arrays counts as serializable here, as does an array of
				// lists. Unity skips nested container types.
				return IsSerializable(t.GetGenericArguments()[0]);
			}
			return t.Assembly == engine || t.Assembly != typeof(object).Assembly && t.IsSerializable;
		}

		internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		internal static object Create(Type t) =>
			t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);

		// The value Unity's serializer gives a field that holds nothing: "" for strings, empty collections, a new plain object.
		private static object Empty(Type t, int depth)
		{
			if (t == typeof(string))
			{
				return string.Empty;
			}
			if (t.IsArray)
			{
				return Array.CreateInstance(t.GetElementType(), 0);
			}
			if (IsList(t))
			{
				return Activator.CreateInstance(t);
			}
			if (t.IsClass && !t.IsAbstract && t.Assembly != engine && !typeof(Object).IsAssignableFrom(t) && depth < MaxDepth)
			{
				object o = Create(t);
				FillNulls(o, depth + 1);
				return o;
			}
			return null;
		}

		internal static void FillNulls(object target, int depth = 0)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (f.DeclaringType.Assembly == engine)
				{
					continue;
				}
				object v = f.GetValue(target);
				if (v == null)
				{
					f.SetValue(target, Empty(f.FieldType, depth));
				}
				else if (v is IList items && depth < MaxDepth)
				{
					foreach (object item in items)
					{
						if (item != null && item.GetType().IsClass && !(item is Object) && !(item is string))
						{
							FillNulls(item, depth + 1);
						}
					}
				}
				else if (!(v is Object) && !(v is string) && f.FieldType.IsClass && depth < MaxDepth)
				{
					FillNulls(v, depth + 1);
				}
			}
		}

		// A deep copy of a serialized value; references to Objects inside the cloned hierarchy go to their clones.
		internal static object Copy(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (v == null)
			{
				return Empty(declared, depth);
			}
			if (v is Object o)
			{
				return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Assembly == engine)
			{
				return v;
			}
			if (v is Array a)
			{
				Type element = t.GetElementType();
				Array r = Array.CreateInstance(element, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					r.SetValue(Copy(a.GetValue(i), element, map, depth + 1), i);
				}
				return r;
			}
			if (IsList(t))
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					r.Add(Copy(item, t.GetGenericArguments()[0], map, depth + 1));
				}
				return r;
			}
			if (depth >= MaxDepth)
			{
				return t.IsValueType ? v : null;
			}
			// The copy keeps the value's runtime class. Unity, without SerializeReference,
			// rebuilds a field's value as its declared type and loses the own fields of a derived
			// class.
			object copy = t.IsValueType ? v : Create(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
			{
				object v = f.GetValue(source);
				f.SetValue(target, v == null && f.DeclaringType.Assembly == engine ? null : Copy(v, f.FieldType, map, depth));
			}
		}
	}

	internal static class EngineCloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)EngineSerializer.Create(original.GetType());
				EngineSerializer.CopyFields(original, copy, null, 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					EngineHost.Awaken(copy);
				}
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> order = new List<Component>();
			GameObject root = Shell(source, null, map, order);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (Component c in order)
			{
				Component clone = (Component)map[c];
				EngineSerializer.CopyFields(c, clone, map, 0);
				if (c is Behaviour b)
				{
					((Behaviour)clone).EngineSetEnabledSilently(b.enabled);
				}
			}
			foreach (Component c in order)
			{
				if (!(c is Transform))
				{
					((Component)map[c]).EngineAwake();
				}
			}
			EngineHost.RefreshHierarchy(root);
			return map[original];
		}

		private static GameObject Shell(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> order)
		{
			Transform st = source.transform;
			GameObject go = new GameObject(source.name, false, source.activeSelf, st is RectTransform);
			go.tag = source.tag;
			go.layer = source.layer;
			go.transform.EngineSetParentRaw(parent);
			go.transform.localPosition = st.localPosition;
			go.transform.localRotation = st.localRotation;
			go.transform.localScale = st.localScale;
			map[source] = go;
			map[st] = go.transform;
			order.Add(st);
			foreach (Component c in source.EngineComponents)
			{
				if (!(c is Transform) && !c.EngineDestroyed)
				{
					Component clone = (Component)EngineSerializer.Create(c.GetType());
					clone.EngineAttach(go);
					map[c] = clone;
					order.Add(c);
				}
			}
			foreach (Transform child in st.EngineChildren)
			{
				Shell(child.gameObject, go.transform, map, order);
			}
			return go;
		}
	}

	// Reads the JSON asset form described in RESOURCES.md.
	internal sealed class EngineJsonReader
	{
		private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		private readonly List<Action> fixups = new List<Action>();
		private GameObject root;

		internal static Object Read(string json, string assetName)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				EngineJsonReader reader = new EngineJsonReader();
				JsonElement e = doc.RootElement;
				if (e.TryGetProperty("prefab", out JsonElement prefab))
				{
					reader.root = reader.Build(prefab, null);
					reader.fixups.ForEach(f => f());
					return reader.root;
				}
				Object asset = (Object)EngineSerializer.Create(FindType(e.GetProperty("type").GetString()));
				asset.name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : assetName;
				if (e.TryGetProperty("fields", out JsonElement fields))
				{
					reader.Apply(asset, fields);
				}
				EngineSerializer.FillNulls(asset);
				if (asset is ScriptableObject)
				{
					EngineHost.Awaken(asset);
				}
				return asset;
			}
		}

		internal static Type FindType(string name)
		{
			if (!types.TryGetValue(name, out Type found))
			{
				found = Search(name);
				if (found == null && File.Exists(Path.Combine(AppContext.BaseDirectory, "Scripts.dll")))
				{
					foreach (AssemblyName reference in Assembly.Load("Scripts").GetReferencedAssemblies())
					{
						Assembly.Load(reference);
					}
					found = Search(name);
				}
				if (found == null)
				{
					throw new TypeLoadException("No type named '" + name + "'");
				}
				types[name] = found;
			}
			return found;
		}

		private static Type Search(string name) => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

		private GameObject Build(JsonElement e, Transform parent)
		{
			JsonElement[] comps = e.TryGetProperty("components", out JsonElement list) ? list.EnumerateArray().ToArray() : new JsonElement[0];
			bool rect = comps.Any(c => c.GetProperty("type").GetString() == typeof(RectTransform).FullName);
			GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject", true,
				!e.TryGetProperty("active", out JsonElement active) || active.GetBoolean(), rect);
			Transform t = go.transform;
			t.EngineSetParentRaw(parent);
			if (e.TryGetProperty("tag", out JsonElement tag))
			{
				go.tag = tag.GetString();
			}
			if (e.TryGetProperty("layer", out JsonElement layer))
			{
				go.layer = layer.GetInt32();
			}
			if (e.TryGetProperty("position", out JsonElement pos))
			{
				t.localPosition = (Vector3)this.Convert(pos, typeof(Vector3), null);
			}
			if (e.TryGetProperty("rotation", out JsonElement rot))
			{
				t.localRotation = (Quaternion)this.Convert(rot, typeof(Quaternion), null);
			}
			if (e.TryGetProperty("euler", out JsonElement euler))
			{
				t.localRotation = Quaternion.Euler((Vector3)this.Convert(euler, typeof(Vector3), null));
			}
			if (e.TryGetProperty("scale", out JsonElement scale))
			{
				t.localScale = (Vector3)this.Convert(scale, typeof(Vector3), null);
			}
			foreach (JsonElement ce in comps)
			{
				Type type = FindType(ce.GetProperty("type").GetString());
				Component c = t;
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					c = (Component)EngineSerializer.Create(type);
					c.EngineAttach(go);
				}
				if (c is Behaviour b && ce.TryGetProperty("enabled", out JsonElement enabled))
				{
					b.EngineSetEnabledSilently(enabled.GetBoolean());
				}
				if (ce.TryGetProperty("fields", out JsonElement fields))
				{
					this.Apply(c, fields);
				}
				EngineSerializer.FillNulls(c);
				if (c != t)
				{
					c.EngineAwake();
				}
			}
			if (e.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement child in children.EnumerateArray())
				{
					this.Build(child, t);
				}
			}
			return go;
		}

		// 'reassign' puts a boxed struct back into its container after a later "$ref" changed it.
		private void Apply(object target, JsonElement fields, Action<object> reassign = null)
		{
			foreach (JsonProperty p in fields.EnumerateObject().Where(p => !p.Name.StartsWith("$")))
			{
				FieldInfo f = FindField(target.GetType(), p.Name);
				if (f == null)
				{
					Debug.LogWarning("[Resources] " + target.GetType().FullName + " has no field '" + p.Name + "'");
					continue;
				}
				f.SetValue(target, this.Convert(p.Value, f.FieldType, v =>
				{
					f.SetValue(target, v);
					reassign?.Invoke(target);
				}));
			}
		}

		private static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.Name == name || f.GetCustomAttributes<FormerlySerializedAsAttribute>().Any(a => a.oldName == name))
					{
						return f;
					}
				}
			}
			return null;
		}

		// Converts a JSON value to the field's type; a "$ref" inside the prefab is set later through 'late'.
		private object Convert(JsonElement e, Type t, Action<object> late)
		{
			if (e.ValueKind == JsonValueKind.Null)
			{
				return null;
			}
			if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("$asset", out JsonElement asset))
			{
				return Fit(Resources.Load(asset.GetString(), t == typeof(TextAsset) ? t : typeof(Object)), t);
			}
			if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("$ref", out JsonElement reference))
			{
				Type wanted = e.TryGetProperty("component", out JsonElement comp) ? FindType(comp.GetString()) : t;
				this.fixups.Add(() =>
				{
					string path = reference.GetString();
					Transform found = path == "" || path == "." ? this.root.transform : this.root.transform.Find(path);
					late(found == null ? null : Fit(found.gameObject, wanted));
				});
				return null;
			}
			if (t == typeof(string))
			{
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			}
			if (t.IsEnum)
			{
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			}
			if (t == typeof(bool))
			{
				return e.GetBoolean();
			}
			if (t.IsPrimitive)
			{
				return System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
			}
			if (t.IsArray || EngineSerializer.IsList(t))
			{
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				JsonElement[] items = e.EnumerateArray().ToArray();
				IList result = t.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Length; i++)
				{
					int index = i;
					object v = this.Convert(items[i], element, x => result[index] = x);
					if (t.IsArray)
					{
						result[i] = v;
					}
					else
					{
						result.Add(v);
					}
				}
				return result;
			}
			if (e.ValueKind == JsonValueKind.Array)
			{
				JsonElement[] items = e.EnumerateArray().ToArray();
				ConstructorInfo ctor = t.GetConstructors().First(c => c.GetParameters().Length == items.Length);
				return ctor.Invoke(ctor.GetParameters().Select((p, i) => System.Convert.ChangeType(items[i].GetDouble(), p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
			}
			Type actual = e.TryGetProperty("$type", out JsonElement typeName) ? FindType(typeName.GetString()) : t;
			object o = EngineSerializer.Create(actual);
			this.Apply(o, e, actual.IsValueType ? late : null);
			return o;
		}

		private static object Fit(Object found, Type t)
		{
			if (found is GameObject go && !t.IsInstanceOfType(go))
			{
				return go.GetComponent(t);
			}
			return t.IsInstanceOfType(found) ? found : null;
		}
	}
}

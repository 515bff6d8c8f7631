// Stand-in for the Unity engine: the host that owns every object and steps frames in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static readonly List<Object> objects = new List<Object>();
		private static readonly List<Component> components = new List<Component>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly List<KeyValuePair<Object, float>> delayedDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();
		private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		private static int nextId;

		internal static event Action EngineResetting;

		public static void Step(float deltaTime)
		{
			Time.EngineAdvance(deltaTime);
			Input.EngineNextFrame();
			foreach (AsyncOperation op in pendingOperations)
			{
				op.EngineComplete();
			}
			pendingOperations.Clear();

			int count = components.Count;
			for (int i = 0; i < count; i++)
			{
				if (components[i] is MonoBehaviour mb && mb.EngineLive && !mb.EngineStarted)
				{
					mb.EngineStarted = true;
					if (InvokeByName(mb, "Start", null, out bool _) is IEnumerator routine)
					{
						mb.StartCoroutine(routine);
					}
				}
			}
			// FixedUpdate runs exactly once per Step, and physics then advances by the frame's
			// deltaTime. Unity instead runs FixedUpdate and a physics step zero or more times per
			// frame, each by Time.fixedDeltaTime.
			CallAll("FixedUpdate");
			try
			{
				Physics.EngineStep(Time.deltaTime);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			CallAll("Update");
			EngineCoroutines.Resume(false);
			count = components.Count;
			for (int i = 0; i < count; i++)
			{
				Component c = components[i];
				if (c.EngineLive)
				{
					try
					{
						c.EngineUpdate(Time.deltaTime);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			CallAll("LateUpdate");
			CallAll("OnGUI");
			GUILayout.EngineClicked = null;
			EngineCoroutines.Resume(true);
			EndOfFrame();
		}

		public static void Run(float seconds, float deltaTime = 0.02f)
		{
			int frames = (int)Math.Round(seconds / deltaTime);
			for (int i = 0; i < frames; i++)
			{
				Step(deltaTime);
			}
		}

		public static void Reset()
		{
			for (int pass = 0; pass < 4 && objects.Count > 0; pass++)
			{
				foreach (Object o in objects.ToArray())
				{
					if (!o.EngineDestroyed && (!(o is Component) && !(o is GameObject) || o is GameObject go && go.transform.parent == null))
					{
						DestroyNow(o);
					}
				}
				objects.RemoveAll(o => o.EngineDestroyed);
			}
			objects.Clear();
			components.Clear();
			pendingDestroy.Clear();
			delayedDestroy.Clear();
			pendingOperations.Clear();
			EngineCoroutines.Clear();
			Resources.EngineClear();
			Time.EngineReset();
			Input.EngineReset();
			GUILayout.EngineClicked = null;
			Random.EngineReseed();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.ExternalEvalScripts.Clear();
			QualitySettings.SetQualityLevel(QualitySettings.DefaultLevel);
			EngineResetting?.Invoke();
		}

		public static void SetKey(KeyCode key, bool down) => Input.EngineSetKey(key, down);

		public static void SetAxis(string axisName, float value) => Input.EngineSetAxis(axisName, value);

		public static void ClickGUIButton(string text) => GUILayout.EngineClicked = text;

		public static void SetInternetReachability(NetworkReachability reachability) => Application.internetReachability = reachability;

		internal static int Register(Object o)
		{
			objects.Add(o);
			if (o is Component c)
			{
				components.Add(c);
			}
			return ++nextId;
		}

		internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
		{
			int count = objects.Count;
			for (int i = 0; i < count && i < objects.Count; i++)
			{
				Object o = objects[i];
				if (o.EngineDestroyed || !type.IsInstanceOfType(o))
				{
					continue;
				}
				GameObject go = o as GameObject ?? (o as Component)?.gameObject;
				if (includeInactive || go == null || go.activeInHierarchy)
				{
					yield return o;
				}
			}
		}

		internal static T[] ToArray<T>(IEnumerable items)
		{
			List<T> list = new List<T>();
			foreach (object item in items)
			{
				list.Add((T)item);
			}
			return list.ToArray();
		}

		internal static void AsyncOperationNextFrame(AsyncOperation op) => pendingOperations.Add(op);

		// Awake and OnEnable of a new component (or ScriptableObject), as far as its GameObject's active state allows.
		internal static void Awaken(Object o)
		{
			if (o is ScriptableObject so)
			{
				CallMessage(so, "Awake", null);
				CallMessage(so, "OnEnable", null);
				return;
			}
			Component c = (Component)o;
			if (c is MonoBehaviour mb && !mb.EngineAwoken && c.gameObject.activeInHierarchy)
			{
				mb.EngineAwoken = true;
				CallMessage(mb, "Awake", null);
			}
			RefreshEnabled(c);
		}

		internal static void RefreshEnabled(Component c)
		{
			GameObject go = c.gameObject;
			bool on = !c.EngineDestroyed && !go.EngineDestroying && go.activeInHierarchy && c.EngineEnabledSelf && (!(c is MonoBehaviour m) || m.EngineAwoken);
			if (on == c.EngineLive)
			{
				return;
			}
			c.EngineLive = on;
			if (c is MonoBehaviour mb)
			{
				CallMessage(mb, on ? "OnEnable" : "OnDisable", null);
			}
			try
			{
				c.EngineEnable(on);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Awake/OnEnable or OnDisable for a hierarchy whose active state may have changed.
		internal static void RefreshHierarchy(GameObject go)
		{
			bool active = go.activeInHierarchy && !go.EngineDestroying;
			foreach (Component c in go.EngineComponents.ToArray())
			{
				if (c.EngineDestroyed)
				{
					continue;
				}
				if (active)
				{
					Awaken(c);
				}
				else
				{
					RefreshEnabled(c);
					if (c is MonoBehaviour mb)
					{
						EngineCoroutines.Stop(mb, co => true);
					}
				}
			}
			foreach (Transform child in go.transform.EngineChildren.ToArray())
			{
				RefreshHierarchy(child.gameObject);
			}
		}

		internal static void Destroy(Object obj, float t)
		{
			if (!obj)
			{
				return;
			}
			if (t > 0f)
			{
				delayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
			else if (!pendingDestroy.Contains(obj))
			{
				pendingDestroy.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
			{
				return;
			}
			if (obj is GameObject go)
			{
				List<GameObject> all = new List<GameObject>();
				Collect(go, all);
				foreach (GameObject g in all)
				{
					g.EngineDestroying = true;
				}
				RefreshHierarchy(go);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.EngineComponents.ToArray())
					{
						DestroyComponent(c);
					}
					g.EngineDestroyed = true;
				}
				go.transform.parent?.EngineChildren.Remove(go.transform);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				c.EngineDestroyed = true;
				RefreshEnabled(c);
				DestroyComponent(c);
				c.gameObject.EngineComponents.Remove(c);
			}
			else
			{
				if (obj is ScriptableObject so)
				{
					CallMessage(so, "OnDisable", null);
					CallMessage(so, "OnDestroy", null);
				}
				obj.EngineDestroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			c.EngineDestroyed = true;
			if (c is MonoBehaviour mb)
			{
				EngineCoroutines.Stop(mb, co => true);
				if (mb.EngineAwoken)
				{
					CallMessage(mb, "OnDestroy", null);
				}
			}
			try
			{
				c.EngineDestroy();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.EngineChildren)
			{
				Collect(child.gameObject, all);
			}
		}

		private static void EndOfFrame()
		{
			for (int i = delayedDestroy.Count - 1; i >= 0; i--)
			{
				if (Time.time >= delayedDestroy[i].Value)
				{
					Destroy(delayedDestroy[i].Key, 0f);
					delayedDestroy.RemoveAt(i);
				}
			}
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
			objects.RemoveAll(o => o.EngineDestroyed);
			components.RemoveAll(c => c.EngineDestroyed);
		}

		private static void CallAll(string message)
		{
			int count = components.Count;
			for (int i = 0; i < count; i++)
			{
				if (components[i] is MonoBehaviour mb && mb.EngineLive && mb.EngineStarted)
				{
					CallMessage(mb, message, null);
				}
			}
		}

		// Calls a script method by name (0 or 1 parameter, any visibility, base classes too); false when there is none.
		internal static bool CallMessage(Object target, string name, object value)
		{
			InvokeByName(target, name, value, out bool found);
			return found;
		}

		internal static object InvokeByName(Object target, string name, object value, out bool found)
		{
			MethodInfo[] candidates = Methods(target.GetType(), name);
			found = candidates.Length > 0;
			MethodInfo m = null;
			foreach (MethodInfo c in candidates)
			{
				ParameterInfo[] ps = c.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) || ps.Length == 0 && m == null)
				{
					m = c;
				}
			}
			if (m == null)
			{
				if (found)
				{
					Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the parameter does not match.");
				}
				return null;
			}
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return null;
		}

		private static MethodInfo[] Methods(Type type, string name)
		{
			var key = (type, name);
			if (!methods.TryGetValue(key, out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				methods[key] = found;
			}
			return found;
		}
	}
}

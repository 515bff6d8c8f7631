// Stand-in for the Unity engine: GameObject (components, active state, tags, find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> EngineComponents = new List<Component>();
		[NonSerialized] internal Transform EngineTransform;
		[NonSerialized] internal bool EngineAsset;
		[NonSerialized] internal bool EngineDestroying;
		[NonSerialized] private bool active = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			this.EngineTransform = new Transform();
			this.EngineTransform.EngineAttach(this);
			this.EngineTransform.EngineAwake();
		}

		internal GameObject(string name, bool asset, bool active, bool rect)
		{
			this.name = name;
			this.EngineAsset = asset;
			this.active = active;
			this.EngineTransform = rect ? new RectTransform() : new Transform();
			this.EngineTransform.EngineAttach(this);
			this.EngineTransform.EngineAwake();
		}

		public Transform transform => this.EngineTransform;

		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is kept here; Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf => this.active;

		public bool activeInHierarchy => !this.EngineAsset && this.EngineActiveChain;

		internal bool EngineActiveChain => this.active && (this.EngineTransform.parent == null || this.EngineTransform.parent.gameObject.EngineActiveChain);

		public void SetActive(bool value)
		{
			if (this.active == value)
			{
				return;
			}
			this.active = value;
			EngineHost.RefreshHierarchy(this);
		}

		/// <summary>
		/// A plain string comparison, so a tag that is not defined just gives false here, where
		/// Unity reports an error.
		/// </summary>
		public bool CompareTag(string tag) => this.tag == tag;

		public T AddComponent<T>() where T : Component => (T)this.AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && this.GetComponent(t) == null)
					{
						this.AddComponent(t);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.EngineAttach(this);
			EngineSerializer.FillNulls(c);
			c.EngineAwake();
			EngineHost.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in this.EngineComponents)
			{
				if (!c.EngineDestroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() => (T)(object)this.GetComponent(typeof(T));

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			this.Collect(type, found, false, true);
			return found.ToArray();
		}

		public T[] GetComponents<T>() => EngineHost.ToArray<T>(this.GetComponents(typeof(T)));

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			Component[] all = this.GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)this.GetComponentInChildren(typeof(T), includeInactive);

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			this.Collect(type, found, true, includeInactive);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => EngineHost.ToArray<T>(this.GetComponentsInChildren(typeof(T), includeInactive));

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = this.EngineTransform; t != null; t = t.parent)
			{
				if (t.gameObject.EngineActiveChain)
				{
					Component c = t.gameObject.GetComponent(type);
					if (c != null)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T GetComponentInParent<T>() => (T)(object)this.GetComponentInParent(typeof(T));

		private void Collect(Type type, List<Component> found, bool children, bool includeInactive)
		{
			if (!includeInactive && !this.EngineActiveChain)
			{
				return;
			}
			foreach (Component c in this.EngineComponents)
			{
				if (!c.EngineDestroyed && type.IsInstanceOfType(c))
				{
					found.Add(c);
				}
			}
			if (children)
			{
				foreach (Transform child in this.EngineTransform.EngineChildren)
				{
					child.gameObject.Collect(type, found, true, includeInactive);
				}
			}
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			this.Deliver(methodName, value, options, false);
		}

		public void SendMessage(string methodName, SendMessageOptions options) => this.SendMessage(methodName, null, options);

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			this.Deliver(methodName, parameter, options, true);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) => this.BroadcastMessage(methodName, null, options);

		internal void EngineSendMessage(string methodName, object value)
		{
			foreach (Component c in this.EngineComponents.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.EngineDestroyed)
				{
					EngineHost.CallMessage(mb, methodName, value);
				}
			}
		}

		private void Deliver(string methodName, object value, SendMessageOptions options, bool children)
		{
			if (!this.activeInHierarchy)
			{
				return;
			}
			List<Component> found = new List<Component>();
			this.Collect(typeof(MonoBehaviour), found, children, false);
			bool received = false;
			foreach (Component c in found)
			{
				received |= EngineHost.CallMessage(c, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// Any tag string is accepted and may give an empty array; Unity throws for a tag that is
		/// not defined in the tag manager.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.LiveObjects(typeof(GameObject), false))
			{
				if (go.tag == tag)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}
}

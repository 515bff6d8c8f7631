// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines, messages) and the hooks built-in components use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] private GameObject owner;
		[NonSerialized] internal bool EngineLive;

		internal void EngineAttach(GameObject go)
		{
			this.owner = go;
			go.EngineComponents.Add(this);
		}

		internal virtual void EngineAwake()
		{
		}

		internal virtual bool EngineEnabledSelf => true;

		internal virtual void EngineEnable(bool on)
		{
		}

		internal virtual void EngineDestroy()
		{
		}

		internal virtual void EngineUpdate(float dt)
		{
		}

		internal void EngineRefreshEnabled() => EngineHost.RefreshEnabled(this);

		internal bool EngineActiveAndEnabled => !this.EngineDestroyed && this.owner.activeInHierarchy && this.EngineEnabledSelf;

		internal static IEnumerable<T> EngineAll<T>() where T : Component
		{
			foreach (Object o in EngineHost.LiveObjects(typeof(T), true))
			{
				yield return (T)o;
			}
		}

		public GameObject gameObject => this.owner;

		public Transform transform => this.owner.EngineTransform;

		public override string name
		{
			get { return this.owner.name; }
			set { this.owner.name = value; }
		}

		public string tag
		{
			get { return this.owner.tag; }
			set { this.owner.tag = value; }
		}

		public Animation animation => this.GetComponent<Animation>();

		public bool CompareTag(string tag) => this.owner.CompareTag(tag);

		public T GetComponent<T>() => this.owner.GetComponent<T>();

		public Component[] GetComponents(Type type) => this.owner.GetComponents(type);

		public T[] GetComponents<T>() => this.owner.GetComponents<T>();

		public Component GetComponentInChildren(Type t) => this.owner.GetComponentInChildren(t);

		public T GetComponentInChildren<T>(bool includeInactive = false) => this.owner.GetComponentInChildren<T>(includeInactive);

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => this.owner.GetComponentsInChildren<T>(includeInactive);

		public T GetComponentInParent<T>() => this.owner.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		[NonSerialized] private bool isEnabled = true;

		public bool enabled
		{
			get { return this.isEnabled; }
			set
			{
				if (this.isEnabled != value)
				{
					this.isEnabled = value;
					EngineHost.RefreshEnabled(this);
				}
			}
		}

		internal override bool EngineEnabledSelf => this.isEnabled;

		internal void EngineSetEnabledSilently(bool value) => this.isEnabled = value;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool EngineAwoken;
		[NonSerialized] internal bool EngineStarted;

		public Coroutine StartCoroutine(IEnumerator routine) => EngineCoroutines.Start(this, routine, null);

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			object result = EngineHost.InvokeByName(this, methodName, value, out bool found);
			if (!found || !(result is IEnumerator routine))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineCoroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) => EngineCoroutines.Stop(this, c => c.MethodName == methodName);

		public void StopCoroutine(IEnumerator routine) => EngineCoroutines.Stop(this, c => c.Routine == routine);

		public void StopAllCoroutines() => EngineCoroutines.Stop(this, c => true);
	}
}

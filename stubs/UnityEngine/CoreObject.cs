// Stand-in for the Unity engine: Object (identity, destroyed-is-null, Instantiate, Destroy, Find), ScriptableObject, TextAsset.
using System;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] private readonly int instanceId;
		[NonSerialized] private string objectName;
		[NonSerialized] internal bool EngineDestroyed;

		public Object()
		{
			this.instanceId = EngineHost.Register(this);
		}

		public virtual string name
		{
			get { return this.objectName; }
			set { this.objectName = value; }
		}

		public override string ToString() => this.name + " (" + this.GetType().FullName + ")";

		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

		public override int GetHashCode() => this.instanceId;

		private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.EngineDestroyed || o is Component c && ReferenceEquals(c.gameObject, null);

		public static implicit operator bool(Object o) => !IsNull(o);

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static Object Instantiate(Object original) => EngineCloner.Instantiate(original, null, null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => EngineCloner.Instantiate(original, position, rotation);

		public static T Instantiate<T>(T original) where T : Object => (T)EngineCloner.Instantiate(original, null, null);

		public static void Destroy(Object obj, float t = 0f) => EngineHost.Destroy(obj, t);

		/// <summary>
		/// allowDestroyingAssets is ignored, so assets are destroyed like any other object. Unity
		/// refuses to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => EngineHost.DestroyNow(obj);

		/// <summary>
		/// Beyond the warning this does nothing, unlike Unity, which keeps the root object alive
		/// across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null && go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in EngineHost.LiveObjects(typeof(T), false))
			{
				return (T)o;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.ToArray<T>(EngineHost.LiveObjects(typeof(T), false));
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T so = (T)Activator.CreateInstance(typeof(T), true);
			so.name = string.Empty;
			EngineSerializer.FillNulls(so);
			EngineHost.Awaken(so);
			return so;
		}
	}

	public class TextAsset : Object
	{
		[NonSerialized] internal byte[] EngineBytes = new byte[0];

		public string text => EngineWWWText.Decode(this.EngineBytes);
	}
}

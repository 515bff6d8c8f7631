/*
 * Per-object store of named values, kept in one serialized list per value type and filled in the
 * inspector or through the Add methods. Each Get method scans its type's list for the first entry
 * whose key matches and returns that value, or the type's default when none does. Adding never
 * replaces anything: a second entry with the same key is appended, but lookups keep returning the
 * first one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace AI
{
	public class Characteristics : MonoBehaviour
	{
		[SerializeField] private List<CharacteristicFloat> floats = null;
		[SerializeField] private List<CharacteristicVector2> vector2s = null;
		[SerializeField] private List<CharacteristicVector3> vector3s = null;
		[SerializeField] private List<CharacteristicString> strings = null;
		[SerializeField] private List<CharacteristicBool> bools = null;
		[SerializeField] private List<CharacteristicCurve> curves = null;
		[SerializeField] private List<CharacteristicObject> objects = null;

		public float GetFloat(string key)
		{
			return GetObjectFromCollection<float>(key, floats);
		}

		public Vector2 GetVector2(string key)
		{
			return GetObjectFromCollection<Vector2>(key, vector2s);
		}

		public Vector3 GetVector3(string key)
		{
			return GetObjectFromCollection<Vector3>(key, vector3s);
		}

		public string GetString(string key)
		{
			return GetObjectFromCollection<string>(key, strings);
		}

		public bool GetBool(string key)
		{
			return GetObjectFromCollection<bool>(key, bools);
		}

		public AnimationCurve GetCuve(string key)
		{
			return GetObjectFromCollection<AnimationCurve>(key, curves);
		}

		/// <summary>
		/// Looks the key up among the object entries and returns the value only if it is a T; a
		/// missing key and a value of another type both give default(T), such as null for classes
		/// or 0 for int.
		/// </summary>
		public T GetObject<T>(string key)
		{
			return GetObjectFromCollection<object>(key, objects) is T value ? value : default(T);
		}

		public void AddFloat(string key, float value)
		{
			var f = new CharacteristicFloat();
			f.Key = key;
			f.Value = value;
			floats.Add(f);
		}

		public void AddVector2(string key, Vector3 value)
		{
			var v = new CharacteristicVector2();
			v.Key = key;
			v.Value = value;
			vector2s.Add(v);
		}

		public void AddVector3(string key, Vector3 value)
		{
			var v = new CharacteristicVector3();
			v.Key = key;
			v.Value = value;
			vector3s.Add(v);
		}

		public void AddString(string key, string value)
		{
			var s = new CharacteristicString();
			s.Key = key;
			s.Value = value;
			strings.Add(s);
		}

		public void AddBool(string key, bool value)
		{
			var b = new CharacteristicBool();
			b.Key = key;
			b.Value = value;
			bools.Add(b);
		}

		public void AddCurve(string key, AnimationCurve value)
		{
			var c = new CharacteristicCurve();
			c.Key = key;
			c.Value = value;
			curves.Add(c);
		}

		public void AddObject(string key, object value)
		{
			var obj = new CharacteristicObject();
			obj.Key = key;
			obj.Value = value;
			objects.Add(obj);
		}

		/// <summary>
		/// The explicit foreach cast needs every element of list to be a Characteristic&lt;T&gt;,
		/// which each typed getter meets by passing its own list. Keys are compared with ordinal
		/// string equality, and an absent key gives 0, false, null or a zero vector.
		/// </summary>
		private static T GetObjectFromCollection<T>(string key, ICollection list)
		{
			foreach(Characteristic<T> c in list)
			{
				if (c.Key == key)
					return c.Value;
			}
			return default(T);
		}
	}
}

/*
 * Keeps three lists of key/value pairs and finds values by key with a linear search. Each getter
 * returns whether the key was found. It outputs the first match's value, or null, 0 or
 * Vector3.zero when the key is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// What the briefing screen tells of a mission, as named texts, numbers and places.
	/// </summary>
	[Serializable]
	public class MissionBriefingData
	{
		[SerializeField]
		private MissionType missionType;

		[SerializeField]
		private List<StringValue> strings = new List<StringValue>();

		[SerializeField]
		private List<IntValue> ints = new List<IntValue>();

		[SerializeField]
		private List<Vector3Value> vector3s = new List<Vector3Value>();

		public MissionType MissionType
		{
			get { return this.missionType; }
		}

		public bool GetString(string key, out string value)
		{
			// With duplicate keys, only the first entry counts; keys are compared by exact,
			// case-sensitive equality.
			var entry = this.strings.Find(e => e.key == key);
			value = entry != null ? entry.value : null;
			return entry != null;
		}

		public bool GetInt(string key, out int value)
		{
			var entry = this.ints.Find(e => e.key == key);
			// A stored 0 and a missing key both output 0; only the return value tells them apart.
			value = entry != null ? entry.value : 0;
			return entry != null;
		}

		public bool GetVector3(string key, out Vector3 value)
		{
			var entry = this.vector3s.Find(e => e.key == key);
			value = entry != null ? entry.value : Vector3.zero;
			return entry != null;
		}

		[Serializable]
		private class StringValue
		{
			public string key;
			public string value;
		}

		[Serializable]
		private class IntValue
		{
			public string key;
			public int value;
		}

		[Serializable]
		private class Vector3Value
		{
			public string key;
			public Vector3 value;
		}
	}
}

/*
 * A serializable entry that pairs a string naming a GameObject resource with an integer weight,
 * both read-only at runtime.
 */
using System;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	[Serializable]
	public class SpawnableObject
	{
		[SerializeField, WeakResource(typeof(GameObject))]
		private string type;

		[SerializeField]
		private int weight;

		public string Type
		{
			get { return type; }
		}

		public int Weight
		{
			get { return weight; }
		}
	}
}

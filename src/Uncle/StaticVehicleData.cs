/*
 * An asset that supplies, through its shared instance, the minimum camera distance a destroyed
 * static vehicle needs before it respawns.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class StaticVehicleData : ScriptableObjectBase<StaticVehicleData>
	{
		[SerializeField]
		private float minSpawnDistance;

		public static float MinSpawnDistance
		{
			get { return instance.minSpawnDistance; }
		}
	}
}

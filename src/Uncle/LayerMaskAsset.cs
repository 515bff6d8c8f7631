/*
 * Stores a LayerMask as an asset that converts implicitly wherever a LayerMask is expected.
 */
using UnityEngine;

namespace Uncle
{
	public class LayerMaskAsset : ScriptableObject
	{
		[SerializeField]
		private LayerMask layerMask;

		public LayerMask LayerMask
		{
			get { return layerMask; }
		}

		public static implicit operator LayerMask(LayerMaskAsset asset)
		{
			return asset.layerMask;
		}
	}
}

using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// A named part of the city.
	/// </summary>
	public class District : GameplayArea
	{
		[SerializeField]
		private SerializedString displayName;

		public StringItem DisplayName
		{
			get { return this.displayName; }
		}
	}
}

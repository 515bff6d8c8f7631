// Stand-in for the Photon client: ExitGames.Client.Photon.Hashtable (a missing key reads as null; values keep their types).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				this.TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}

		internal void StandInMerge(Hashtable changes)
		{
			foreach (KeyValuePair<object, object> entry in changes)
			{
				if (entry.Value == null)
				{
					this.Remove(entry.Key);
				}
				else
				{
					base[entry.Key] = entry.Value;
				}
			}
		}
	}
}

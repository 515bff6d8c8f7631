using System.Collections.Generic;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Degrees of camera turn per unit of look input, per camera ("foot", "vehicle"), for a sensitivity setting from 0 to 1.
	/// </summary>
	public class CameraSensitivityControl
	{
		private static readonly Dictionary<string, CameraSensitivityControl> controls = new Dictionary<string, CameraSensitivityControl>
		{
			{ "foot", new CameraSensitivityControl(new Vector2(1f, 0.5f), new Vector2(6f, 3f)) },
			{ "vehicle", new CameraSensitivityControl(new Vector2(1f, 0.5f), new Vector2(5f, 2.5f)) }
		};

		private readonly Vector2 minimum;
		private readonly Vector2 maximum;

		private CameraSensitivityControl(Vector2 minimum, Vector2 maximum)
		{
			this.minimum = minimum;
			this.maximum = maximum;
		}

		public static CameraSensitivityControl Get(string key)
		{
			return controls[key];
		}

		public Vector2 Get(float sensitivity)
		{
			return Vector2.Lerp(minimum, maximum, sensitivity);
		}
	}
}

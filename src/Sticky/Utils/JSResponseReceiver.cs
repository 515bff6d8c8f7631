/*
 * Passes each string that OnJSResponse receives on to the onResponse callback.
 */
using System;
using UnityEngine;

namespace Sticky.Utils
{
	public class JSResponseReceiver : MonoBehaviour
	{
		public Action<string> onResponse;

		void OnJSResponse (string message)
		{
			onResponse(message);
		}
	}
}

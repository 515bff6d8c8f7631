/*
 * While enabled, calls AndroidImmersiveModeManagerInternal.DisableUI about once a second. The loop
 * runs in a coroutine that is started and stopped by name, so disabling the component ends it.
 */
using System.Collections;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Attach this to a GameObject in the scene.  It will regularly enable the Android Immersive
	/// Mode.
	/// </summary>
	public class AndroidImmersiveModeManager : MonoBehaviour
	{
		protected void OnEnable()
		{
			StartCoroutine("SlowUpdate");
		}

		protected void OnDisable()
		{
			StopCoroutine("SlowUpdate");
		}

		protected IEnumerator SlowUpdate()
		{
			while (gameObject.activeInHierarchy)
			{
				AndroidImmersiveModeManagerInternal.DisableUI();
				// The one-second wait polls a Timer each frame until it reads false.
				Timer t = new Timer(1, true);
				while (t)
				{
					yield return null;
				}
			}
		}
	}
}

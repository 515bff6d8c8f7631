// Stand-in for the Android device call (immersive mode): records each call; there is no system UI to hide.
using UnityEngine;

public static class AndroidImmersiveModeManagerInternal
{
	public static int DisableUICalls;

	public static void DisableUI()
	{
		DisableUICalls++;
		if (DisableUICalls == 1)
		{
			Debug.Log("[Android] DisableUI: immersive mode requested (stand-in; further calls are only counted)");
		}
	}
}

/*
 * Flow action that runs on activation: it fades the game camera to black, respawns the player
 * character, waits, fades back, then continues the flow and announces readiness after game over.
 * The default timings add up to 0.5 + 1.0 + 2.0 = 3.5.
 */
using System.Collections;
using Sticky.Utils;
using Sticky.Utils.Flow;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	public class RespawnPlayerAction : FlowAction
	{
		private CoroutineService coroutineService;
		private IEventDispatcher dispatcher;

		[SerializeField]
		private float fadeInTime = 0.5f;
		[SerializeField]
		private float waitTime = 1.0f;
		[SerializeField]
		private float fadeOutTime = 2.0f;

		protected override void OnInitialize (
            IEventDispatcher dispatcher
        )
		{
			base.OnInitialize (dispatcher);

			this.dispatcher = dispatcher;
		}

		protected override void OnActivate()
		{
			coroutineService = ServiceLocator.Instance.Get<CoroutineService>();

			coroutineService.StartCoroutine(FadeOutAndRespawn(), this);
		}

		IEnumerator FadeOutAndRespawn()
		{
			yield return CameraFader.Fade(CameraFader.Type.Game, Color.black, fadeInTime);

			var spawner = Dependencies.Get<CharacterSpawner>();

			// Without a spawner in Dependencies the fades still run, but no character is spawned.
			if(spawner != null)
			{
				spawner.SpawnCharacter(true);
			}
			
            var t = new Timer(waitTime, true);
			
			while(t)
            {
                yield return null;
            }

			yield return CameraFader.Fade(CameraFader.Type.Game, 0f, fadeOutTime);

			dispatcher.Invoke(new FlowContinueEvent());

			GlobalEvents.Invoke(new ReadyAfterGameOverEvent());
		}

		protected override void OnDeactivate()
		{
			// Stopping mid-sequence skips the FlowContinueEvent and ReadyAfterGameOverEvent at the
			// end.
			coroutineService.StopContext(this);
		}
	}
}

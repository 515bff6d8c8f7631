/*
 * Flow action that turns gameplay outcomes into flow events while it is active. A player death
 * leads to a game-over event after a delay. Mission finish and reset events, subscribed once the
 * MissionSystem can be found, choose between outro, completion and game-over events. Coroutines
 * run under this action's context, and deactivation stops them and removes the subscriptions.
 */
using System.Collections;
using Sticky.Utils;
using Sticky.Utils.Flow;
using UnityEngine;

namespace Uncle
{
	public class GameOverLayerStarter : FlowAction
	{
		private IEventDispatcher dispatcher;
		private MissionSystem missionSystem;
		/// <summary>
		/// Seconds between the player's death and the game-over event.
		/// </summary>
		private float gameOverDelay = 1.5f;

		public string Name { get { return "GameOverAction"; } }

        protected override void OnInitialize (IEventDispatcher communicationChannel)
		{
			base.OnInitialize (communicationChannel);

			dispatcher = communicationChannel;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			GlobalEvents.Subscribe<EntityDiedEvent>(OnEntityDiedEvent, false);

			// The mission system may not exist yet at activation, so a coroutine polls for it each
			// frame instead of looking it up here.
			CoroutineService.StartCoroutineStatic(GetMissionSystem(), this);
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			CoroutineService.StopContextStatic(this);
			GlobalEvents.Unsubscribe<EntityDiedEvent>(OnEntityDiedEvent);
			// Skipped when deactivation comes before the mission system was found, since nothing
			// was subscribed on it then.
			if (missionSystem)
			{
				missionSystem.Events.Unsubscribe<MissionFinishedEvent>(OnMissionFinishedEvent);
				missionSystem.Events.Unsubscribe<MissionResetEvent>(OnMissionResetEvent);
			}
		}

		private IEnumerator GetMissionSystem()
		{
			while (!missionSystem)
			{
				missionSystem = Dependencies.Get<MissionSystem>();
				yield return null;
			}

			missionSystem.Events.Subscribe<MissionFinishedEvent>(OnMissionFinishedEvent);
			missionSystem.Events.Subscribe<MissionResetEvent>(OnMissionResetEvent);

			// Stopping the context ends this coroutine, along with any game-over delay already
			// started under the same context.
			CoroutineService.StopContextStatic(this);
		}

		private void OnEntityDiedEvent(EntityDiedEvent evt)
		{
			if (!EntityUtils.IsPlayer(evt.Info.Victim))
				return;

			CoroutineService.StartCoroutineStatic(GameOverDelayWindow(gameOverDelay), this);
		}

		private IEnumerator GameOverDelayWindow(float delay)
		{
			yield return new WaitForSeconds(delay);

			dispatcher.Invoke(new FlowGameOverEvent());

			CoroutineService.StopContextStatic(this);	
		}

		private void OnMissionFinishedEvent(MissionFinishedEvent evt)
		{
			var condition = evt.CurrentMission.CurrentStage.MissionConditions;

			// A cutscene trigger only counts for Last Man Standing missions. Otherwise the winning
			// check comes before the losing one, and if neither is met nothing is sent.
			if (condition.TriggersCutscene && evt.CurrentMission.MissionData.MissionType == MissionType.LastManStanding)
			{
				dispatcher.Invoke(new FlowOutroEventLMS());
			}
			else if (condition.IsWinningConditionMet)
			{
				dispatcher.Invoke(new FlowGameCompletedEvent());
			}
			else if(condition.IsLosingConditionMet)
			{
				dispatcher.Invoke(new FlowGameOverEvent());
			}
		}

		private void OnMissionResetEvent(MissionResetEvent evt)
		{
			var condition = evt.CurrentMission.CurrentStage.MissionConditions;

			// Every reset that is not a Prevention cutscene ends the game.
			if (condition.TriggersCutscene && evt.CurrentMission.MissionData.MissionType == MissionType.Prevention)
			{
				dispatcher.Invoke(new FlowOutroEventPrevention());
			}
			else
			{
				dispatcher.Invoke(new FlowGameOverEvent());
			}
		}
	}
}

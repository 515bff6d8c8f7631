/*
 * Groups the game's runtime services. Factories build GameService and the XP progress service from
 * located services. GameService loads the Berlin level additively, tracks its loaded state and its
 * single- or multi-player mode, and tears the game context down on Stop. FlurryGameService turns
 * global gameplay events into analytics log lines between Start and Stop. LocalizationService
 * creates the localization object when needed, and MissionSystemService reaches the current
 * MissionSystem through Dependencies.
 */
using System.Collections;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;
using System;

namespace Uncle
{
    public class GameServiceFactory : IServiceFactory<GameService>
    {
        public GameService Construct(IServiceLocator serviceLocator)
        {
            // Each dependency comes from the locator passed in and reaches the service through its
            // constructor.
            var timeManager = serviceLocator.Get<TimeManagerService>();
            var coroutineService = serviceLocator.Get<CoroutineService>();
            var vehicleSpawnService = serviceLocator.Get<InteractiveVehicleSpawnService>();
            return new GameService(timeManager, coroutineService, vehicleSpawnService);
        }
    }

	public class PlayerXPProgressServiceFactory : IServiceFactory<PlayerXPProgressService>
    {
        public PlayerXPProgressService Construct(IServiceLocator serviceLocator)
        {
            var playerData = ServiceLocator.Instance.Get<PlayerDataService>();
            return new PlayerXPProgressService(playerData);
        }
    }

    public class FlurryGameService : BasicRunnableService
    {
        /// <summary>
        /// Set in Start before any handler is subscribed, so every handler can use it.
        /// </summary>
        private Sticky.Utils.Flurry.FlurryAnalyticsService analytics;

        public override void Start()
        {
            base.Start();
            analytics = ServiceLocator.Instance.Get<Sticky.Utils.Flurry.FlurryAnalyticsService>();

            GlobalEvents.Subscribe<EntityDiedEvent>(OnEntityDiedEvent, false);
            GlobalEvents.Subscribe<WeaponFiredEvent>(OnWeaponFiredEvent, false);
            GlobalEvents.Subscribe<MissionFailedFlurryEvent>(OnMissionFailed, false);
			GlobalEvents.Subscribe<MissionStagePassedFlurryEvent>(OnTutorialStagePassed, false);
            GlobalEvents.Subscribe<EnterVehicleEvent>(OnEnterVehicle, false);
            GlobalEvents.Subscribe<UnlockCodeEnteredEvent>(OnUnlockEnter, false);
            GlobalEvents.Subscribe<FoundUnlockItemEvent>(OnUnlock, false);
        }

        /// <summary>
        /// Removes the same seven subscriptions that Start adds.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            GlobalEvents.Unsubscribe<EntityDiedEvent>(OnEntityDiedEvent);
            GlobalEvents.Unsubscribe<WeaponFiredEvent>(OnWeaponFiredEvent);
            GlobalEvents.Unsubscribe<MissionFailedFlurryEvent>(OnMissionFailed);
	        GlobalEvents.Unsubscribe<MissionStagePassedFlurryEvent>(OnTutorialStagePassed);
            GlobalEvents.Unsubscribe<EnterVehicleEvent>(OnEnterVehicle);
            GlobalEvents.Unsubscribe<UnlockCodeEnteredEvent>(OnUnlockEnter);
            GlobalEvents.Unsubscribe<FoundUnlockItemEvent>(OnUnlock);
        }

        private void OnUnlock(FoundUnlockItemEvent evt)
        {
            analytics.LogEvent("Unlocked " + evt.Item, false);
        }

        private void OnUnlockEnter(UnlockCodeEnteredEvent evt)
        {
            analytics.LogEvent("Entered Unlock Code: " + evt.Code, false);
        }

        private void OnEnterVehicle(EnterVehicleEvent evt)
        {
            string itemName = evt.Vehicle.name;
            // Strips the spawn suffix so the log uses the base name, e.g. "Taxi(Drivable)(Clone)"
            // becomes "Taxi".
            itemName = itemName.Replace("(Drivable)(Clone)", string.Empty);

            analytics.LogEvent("Entered " + itemName, false);
        }

        private void OnTutorialStagePassed(MissionStagePassedFlurryEvent evt)
        {
            // Only Intro and Tutorial missions are logged; other mission types pass silently.
            if (evt.Data.MissionType == MissionType.Intro)
            {
				analytics.LogEvent("Intro Stage " + evt.CurrentStage + "complete", false);
            }
            else if(evt.Data.MissionType == MissionType.Tutorial)
            {
				analytics.LogEvent("Tutorial Stage "+evt.CurrentStage + "complete", false);
            }
        }

	    private void OnMissionFailed(MissionFailedFlurryEvent evt)
	    {
		    analytics.LogEvent("Failed mission: " + evt.Data.MissionName + 
							   " Of type " + evt.Data.MissionType + 
							   " Stage: " + evt.CurrentStage +
		                       ". Difficulty: " + evt.Data.MissionChallengeFactor, false);
	    }

        private void OnWeaponFiredEvent(WeaponFiredEvent evt)
        {
            if (EntityUtils.IsPlayer(evt.Weapon.Wielder))
            {
                analytics.LogEvent("Player fired with " + evt.Weapon.name, false);
            }
        }

        private void OnEntityDiedEvent(EntityDiedEvent evt)
        {
            // Enemy deaths are split by whether the player was the offender. The last branch is
            // reached only for victims that are not enemies, and deaths of entities that are
            // neither enemy nor player are not logged.
            if(EntityUtils.IsEnemy(evt.Info.Victim) && EntityUtils.IsPlayer(evt.Info.Offender))
            {
                // Fallback label for when the offender has no combat controller or no equipped
                // weapon.
                string weapon = "player";
                var combatController = evt.Info.Offender.gameObject.GetComponent<EntityCombatController>();
                if(combatController != null && combatController.EquipedWeapon != null)
                {
                   weapon = evt.Info.Offender.gameObject.GetComponent<EntityCombatController>().EquipedWeapon.name;
                }
                analytics.LogEvent("Enemy Killed by " + weapon, false);
            }
            else if(EntityUtils.IsEnemy(evt.Info.Victim) && !EntityUtils.IsPlayer(evt.Info.Offender))
            {
                analytics.LogEvent("Enemy Killed by " + evt.Info.Type, false);
            }
            else if(EntityUtils.IsPlayer(evt.Info.Victim))
            {
                analytics.LogEvent("Player Killed by " + evt.Info.Type, false);
            }
        }
    }

	public class GameService : BasicRunnableService, ICommunicant, IInteractive
	{
        /// <summary>
        /// Signature of GameModeSwitchedEvent handlers, which receive the mode being switched to.
        /// </summary>
        public delegate void GameModeSwitchedHandler(Mode mode);

        public enum Mode
        {
            SinglePlayer,
            MultiPlayer
        }

        /// <summary>
        /// Defaults to empty delegates so the calls in Load and Stop need no null check.
        /// </summary>
        public Action GameStarted = () => { };
        public Action GameStopped = () => { };
        public event GameModeSwitchedHandler GameModeSwitchedEvent = (a) => { };

        private const string GAME_CONTEXT = "Game";
        private IEventDispatcher dispatcher;
        /// <summary>
        /// Time.frameCount of the last Stop that ran, used to drop repeated Stop calls in the same
        /// frame.
        /// </summary>
        int lastFrame;
        private SceneCleanerService sceneCleaner;

        public bool IsLoaded { get; private set; }
        public bool IsInteractive { get; private set; }
        public Mode CurrentMode { get; private set; }

        private readonly TimeManagerService timeManager;
        private readonly CoroutineService coroutineService;
        private readonly InteractiveVehicleSpawnService vehicleSpawnService;

		public GameService(TimeManagerService timeManager, CoroutineService coroutineService, InteractiveVehicleSpawnService vehicleSpawnService)
		{
			this.timeManager = timeManager;
			this.coroutineService = coroutineService;
			this.vehicleSpawnService = vehicleSpawnService;
		}

        public void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
        {
            this.dispatcher = communicationChannel;
        }

		public override void Start()
		{
            sceneCleaner = ServiceLocator.Instance.Get<SceneCleanerService>();
            IsLoaded = false;
			
            base.Start();

			// Creates the "Game" context that Stop destroys.
			ContextService.CreateContext(GAME_CONTEXT, true);

            bool isLowEndDevice = LowEndDetection.IsLowEnd;
            string levelToLoad = isLowEndDevice ? "Berlin_Stripped" : "Berlin";

            // Only this assignment takes effect. The stripped level loads only when the quality
            // level is 0 on a low-end device, so quality 1 on a low-end device still loads
            // "Berlin".
            levelToLoad = QualitySettings.GetQualityLevel() == 0 && LowEndDetection.IsLowEnd ? "Berlin_Stripped" : "Berlin";
            
            // Load runs under this service's coroutine context, which Stop ends, so stopping
            // mid-load abandons the load.
            coroutineService.StartCoroutine(
                Load(levelToLoad),
                this);
			vehicleSpawnService.Start();
		}

		public void EnableInteraction()
        {
            // The guards keep time manager Add and Remove calls paired, so repeated enable or
            // disable calls change nothing.
            if (!IsInteractive)
            {
                IsInteractive = true;
                timeManager.Remove(this);
            }
        }
			
		public void DisableInteraction()
        {
            if (IsInteractive)
            {
                IsInteractive = false;
                // Only single-player registers with the time manager, here with the value 0.00001.
                // In multi-player nothing is added, so disabling there leaves the time manager
                // untouched.
                if(CurrentMode == Mode.SinglePlayer)
				{
					timeManager.Add(this, 0.00001f);
				}
            }
        }

		public void ChangeMode(Mode newMode)
		{
			// Modes can only change after Load has finished and before Stop clears IsLoaded; any
			// other call throws.
			if(!IsLoaded)
			{
				throw new Exception("[GameService] You can only change modes while the game is loaded.");
			}

			if (CurrentMode == newMode)
				return;

			// Switching to multi-player stops vehicle spawning and the mission system and removes
			// the player character. Switching back restarts both and spawns a character.
			if(newMode == Mode.MultiPlayer)
            {
                if (vehicleSpawnService.IsRunning)
                {
                    vehicleSpawnService.Stop();
                }
                Dependencies.Get<MissionSystem>().StopMissionSystem();
                Dependencies.Get<CharacterSpawner>().DestroyExistingCharacter();
				GameModeSwitchedEvent(newMode);
            }
            else if(newMode == Mode.SinglePlayer)
            {
                if (!vehicleSpawnService.IsRunning)
                {
                    vehicleSpawnService.Start();
                }
                Dependencies.Get<MissionSystem>().StartMissionSequence();
                Dependencies.Get<CharacterSpawner>().SpawnCharacter(true);
				GameModeSwitchedEvent(newMode);
            }

			// CurrentMode is set after GameModeSwitchedEvent fires, so handlers still read the
			// previous mode from CurrentMode.
			CurrentMode = newMode;
        }

		public override void Stop()
        {
			if(Time.frameCount == lastFrame)
			{
				// Ignore duplicate calls within the same frame.
				return;
			}

            lastFrame = Time.frameCount;

			base.Stop();
            // Ends the Load coroutine if it is still running, before listeners hear GameStopped.
            coroutineService.StopContext(this);

            GameStopped();

			// Cleared so ChangeMode refuses mode changes until the next load completes.
			IsLoaded = false;
            ContextService.DestroyContext(GAME_CONTEXT);
            vehicleSpawnService.Stop();
            sceneCleaner.CleanSceneData();
        }

        private IEnumerator Load(string scene)
        {
            // Waits for the end of the current frame and then for a Timer of 1.0 before starting
            // the level load.
            yield return new WaitForEndOfFrame();
            var t = new Timer(1.0f, true);
            while (t)
            {
                yield return null;
            }
            var async = Application.LoadLevelAdditiveAsync(scene);
            // The async operation is published with the event, so listeners can follow the load.
            GlobalEvents.Invoke(new AsyncLevelLoadEvent(async));
            while (!async.isDone)
            {
                yield return null;
            }
            IsLoaded = true;
            GlobalEvents.Invoke(new GameLoadedEvent());
            // RegisterCommunicationChannel must have been called before the load finishes.
            dispatcher.Invoke(new FlowContinueEvent());
            GameStarted();
            // The coroutine stops its own context once the game is loaded.
            coroutineService.StopContext(this);
        }
    }

    public class LocalizationService : BasicRunnableService
    {
        private GameObject localizationObject;
        public override void Start()
        {
            base.Start();
            if (!Localization.FinishedLoading)
            {
                this.localizationObject = new GameObject();
                this.localizationObject.name = "Localization Object";
                this.localizationObject.tag = "Localization";

                // The object carries a DontDestroyOnLoad component next to Localization, which is
                // initialized right after it is added.
                localizationObject.AddComponent<DontDestroyOnLoad>();
                Localization localization = localizationObject.AddComponent<Localization>();
                localization.Initialize();
            }
        }
    }

    public class MissionSystemService : IService
    {
        /// <summary>
        /// Looks the mission system up through Dependencies on every access rather than caching it.
        /// </summary>
        private MissionSystem CurrentMissionSystem { get { return Dependencies.Get<MissionSystem>(); } }
    }
}

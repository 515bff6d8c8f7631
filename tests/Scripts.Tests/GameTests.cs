/*
 * Exercises the game session as it is driven by the flow layer stack. Each test starts with a
 * mission system, a spawner and a "Game" layer whose StartGameAction begins loading. The test then
 * advances the engine clock with EngineHost.Run or Step and checks GameService state, the events
 * raised and the effects on the world. Loading finishes between 0.9 and 1.2 simulated seconds, so
 * tests that need a loaded game run 1.2 seconds first.
 */
using System;
using System.Collections.Generic;
using Sticky.Utils;
using Sticky.Utils.Flow;
using Sticky.Utils.Services;
using Uncle;
using UnityEngine;
using Xunit;

namespace Scripts.Tests
{
    public class GameTests : EngineTest
    {
        private readonly FlowLayerStack stack;
        private readonly GameService game;

        /// <summary>
        /// xUnit builds a new instance for every test. The mission system and the spawner are
        /// created before the Game layer is pushed, so both already exist when its StartGameAction
        /// runs.
        /// </summary>
        public GameTests()
        {
            new GameObject("Missions").AddComponent<MissionSystem>();
            FlowTests.Spawner();
            this.stack = new GameObject("Flow").AddComponent<FlowLayerStack>();
            this.stack.PushLayer(FlowTests.Layer("Game", new FlowAction[] { new StartGameAction() }));
            this.game = Get<GameService>();
        }

        [Fact]
        public void StartGameActionLoadsTheLevelAndContinuesTheFlow()
        {
            var raised = new List<object>();
            GlobalEvents.Subscribe<AsyncLevelLoadEvent>(raised.Add);
            GlobalEvents.Subscribe<GameLoadedEvent>(raised.Add);
            int started = 0;
            this.game.GameStarted += () => started++;

            // 0.9 s is not enough to finish loading, but 0.3 s more (1.2 s in all) is. The async
            // load event must come before the loaded event, and GameStarted fires exactly once.
            EngineHost.Run(0.9f);
            Assert.False(this.game.IsLoaded);
            EngineHost.Run(0.3f);

            Assert.True(this.game.IsLoaded);
            Assert.IsType<AsyncLevelLoadEvent>(raised[0]);
            Assert.IsType<GameLoadedEvent>(raised[1]);
            Assert.Equal(1, started);
            Assert.True(FlowTests.Continued(this.stack.Peek()));
        }

        [Fact]
        public void ChangeModeSwitchesTheWorldBetweenSingleAndMultiplayer()
        {
            var modes = new List<GameService.Mode>();
            this.game.GameModeSwitchedEvent += modes.Add;
            var vehicles = Get<InteractiveVehicleSpawnService>();
            var missions = Dependencies.Get<MissionSystem>();
            // Switching mode before the level has loaded throws.
            Assert.Throws<Exception>(() => this.game.ChangeMode(GameService.Mode.MultiPlayer));
            EngineHost.Run(1.2f);

            // Multiplayer removes the local player, clears the current mission and stops vehicle
            // spawning. Switching back restores all three, and the handler sees both switches in
            // order.
            this.game.ChangeMode(GameService.Mode.MultiPlayer);
            Assert.Null(EntityUtils.GetLocalPlayer());
            Assert.Null(missions.CurrentMission);
            Assert.False(vehicles.IsRunning);
            this.game.ChangeMode(GameService.Mode.SinglePlayer);

            Assert.NotNull(EntityUtils.GetLocalPlayer());
            Assert.NotNull(missions.CurrentMission);
            Assert.True(vehicles.IsRunning);
            Assert.Equal(new[] { GameService.Mode.MultiPlayer, GameService.Mode.SinglePlayer }, modes);
        }

        [Fact]
        public void CoveringTheGameLayerPausesTheGame()
        {
            // Any layer pushed above Game pauses it by setting Time.timeScale to 0.00001 rather
            // than zero, and popping that layer restores 1.
            this.stack.PushLayer(FlowTests.Layer("Pause", new FlowAction[0]));
            Assert.Equal(0.00001f, Time.timeScale);
            this.stack.PopLayer();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void StopEndsTheSession()
        {
            int stopped = 0;
            this.game.GameStopped += () => stopped++;
            EngineHost.Run(1.2f);

            // One step after Stop is enough for the session to unload, raise GameStopped once,
            // stop vehicle spawning and remove the object named "Context Game".
            this.game.Stop();
            EngineHost.Step(0.02f);

            Assert.False(this.game.IsLoaded);
            Assert.Equal(1, stopped);
            Assert.False(Get<InteractiveVehicleSpawnService>().IsRunning);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Context Game");
        }

        [Fact]
        public void LocalizationIsCreatedOnce()
        {
            typeof(Localization).GetProperty("FinishedLoading").SetValue(null, false);

            this.stack.PushLayer(FlowTests.Layer("Texts", new FlowAction[] { new StartLocalizationAction() }));
            // The service locator's private static instance is cleared between the two pushes, so
            // the second StartLocalizationAction runs against an empty locator. It must still
            // leave exactly one Localization-tagged object and the loaded state in place.
            typeof(ServiceLocator).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            this.stack.PushLayer(FlowTests.Layer("Texts", new FlowAction[] { new StartLocalizationAction() }));

            Assert.True(Localization.FinishedLoading);
            Assert.Single(GameObject.FindGameObjectsWithTag("Localization"));
        }
    }
}

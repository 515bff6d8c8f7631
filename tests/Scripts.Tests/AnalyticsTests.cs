using System;
using System.IO;
using System.Reflection;
using Sticky.Utils;
using Sticky.Utils.Flow;
using Sticky.Utils.Services;
using Uncle;
using UnityEngine;
using Xunit;

namespace Scripts.Tests
{
    public class AnalyticsTests : EngineTest
    {
        [Fact]
        public void PlayerIdIsMadeOnceAndKeptAcrossRestarts()
        {
            var first = Logged(StartAnalytics);
            var id = PlayerPrefs.GetString("FlurryPlayerID");
            EngineHost.Reset();
            typeof(ServiceLocator).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var second = Logged(StartAnalytics);

            Assert.True(Guid.TryParse(id, out _));
            Assert.Contains("[Flurry] User id: " + id, first);
            Assert.Contains("[Flurry] User id: " + id, second);
            Assert.DoesNotContain("Created Flurry user id", second);
        }

        [Fact]
        public void GameEventsLeaveAsAnalyticsLines()
        {
            StartAnalytics();
            var player = FlowTests.Player();
            var enemy = new GameObject("Enemy");
            enemy.SetActive(false);
            FlowTests.Set(enemy.AddComponent<Entity>(), "tags", new[] { EntityUtils.ENEMY_TAG });
            enemy.SetActive(true);
            var pistol = new GameObject("Pistol").AddComponent<Firearm>();
            pistol.Equip(player);
            var car = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("SportsCar(Drivable)"))).GetComponent<InteractiveVehicle>();
            var missions = SerializedMissionLibrary.Instance.Missions;

            var log = Logged(() =>
            {
                GlobalEvents.Invoke(new EntityDiedEvent(new DamageInfo(player, enemy.GetComponent<Entity>(), DamageType.Projectile, 100f)));
                GlobalEvents.Invoke(new EntityDiedEvent(new DamageInfo(null, enemy.GetComponent<Entity>(), DamageType.Explosion, 100f)));
                GlobalEvents.Invoke(new EntityDiedEvent(new DamageInfo(null, player, DamageType.Impact, 100f)));
                GlobalEvents.Invoke(new WeaponFiredEvent(pistol));
                GlobalEvents.Invoke(new MissionFailedFlurryEvent(missions[2], 1));
                GlobalEvents.Invoke(new MissionStagePassedFlurryEvent(missions[1], 0));
                GlobalEvents.Invoke(new EnterVehicleEvent(player, car, null));
                GlobalEvents.Invoke(new UnlockCodeEnteredEvent("HARBOR"));
                GlobalEvents.Invoke(new FoundUnlockItemEvent(UnlockableItem.SportsCar));
            });

            Assert.Equal(new[]
            {
                "Enemy Killed by player", "Enemy Killed by Explosion", "Player Killed by Impact", "Player fired with Pistol",
                "Failed mission: Courier Of type Delivery Stage: 1. Difficulty: 1", "Tutorial Stage 0complete", "Entered SportsCar",
                "Entered Unlock Code: HARBOR", "Unlocked SportsCar"
            }, log.Replace("[Log] [Flurry] Event: ", string.Empty).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        private static void StartAnalytics()
        {
            new GameObject("Flow").AddComponent<FlowLayerStack>().PushLayer(FlowTests.Layer("Menu", new FlowAction[] { new StartFlurryAction() }));
        }

        private static string Logged(Action action)
        {
            var previous = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }

            return log.ToString();
        }
    }
}

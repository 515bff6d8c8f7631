/*
 * Tests spawning: a route that drives an object spawn system, a component that spawns a prefab
 * when the scene starts, and a parked car that comes back after it is destroyed. Each test builds
 * its scene, advances time with EngineHost.Run or Step, and then checks which MinimapMarker or
 * StaticVehicle objects exist. StartGame and ParkedCar are shared setup for the car tests, and
 * StartGame must run first so a loaded game and a local player exist.
 */
using Sticky.Utils;
using Uncle;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Scripts.Tests
{
    public class SpawnTests : EngineTest
    {
        [Fact]
        public void RoutesReachTheSpawnSystemWithBoundsWidenedByTheLargerRadius()
        {
            // The spawn system and its route handler sit on one object, so routes registered with
            // the handler have a spawn system to reach.
            Spawn(@"{'name': 'Spawning', 'components': [{'type': 'Uncle.ObjectSpawnSystem'}, {'type': 'Uncle.ObjectSpawnSystemRouteHandler', 'fields': {'spawnSystem': {'$ref': ''}}}]}");
            // Spawn radius 40 is larger than remove radius 30, so 40 sets how far the route bounds
            // are widened. targetCount 1 caps the result at one marker.
            var config = Write(@"{'type': 'Uncle.SpawnableObjectsConfigurator', 'fields': {'spawnableObjects': [{'type': 'DestinationMarker', 'weight': 1}],
                'density': 1, 'lowEndDensity': 1, 'targetCount': 1, 'spawnRadius': 40, 'removeRadius': 30}}");
            // Route points A at the origin and B at (10,0,0). For a player at x = 5 the nearest
            // route point is (5,0,0), so z alone is the distance to the route.
            var route = Spawn(@"{'name': 'Route', 'components': [{'type': 'Uncle.Route', 'fields': {'configuration': {'$asset': '" + config + @"'}}}],
                'children': [{'name': 'A'}, {'name': 'B', 'position': [10, 0, 0]}]}");
            var player = FlowTests.Player();
            player.transform.position = new Vector3(5, 0, 41);

            // At z = 41 the player is 1 unit outside the widened bounds, so nothing spawns.
            EngineHost.Run(0.1f);
            Assert.Empty(Object.FindObjectsOfType<MinimapMarker>());
            // At z = 39 the player is inside the 40-unit bounds, so exactly one marker appears.
            player.transform.position = new Vector3(5, 0, 39);
            EngineHost.Run(0.1f);
            Assert.Single(Object.FindObjectsOfType<MinimapMarker>());
            // Disabling the route removes what it spawned within a single step.
            route.SetActive(false);
            EngineHost.Step(0.02f);
            Assert.Empty(Object.FindObjectsOfType<MinimapMarker>());
        }

        [Fact]
        public void SpawnOnStartupMakesItsPrefabWhenTheSceneStarts()
        {
            // Adding the component does not spawn anything yet. The prefab is only made once the
            // engine steps.
            Spawn(@"{'name': 'Startup', 'components': [{'type': 'Uncle.SpawnOnStartup', 'fields': {'prefab': {'$asset': 'DestinationMarker'}}}]}");
            Assert.Null(Object.FindObjectOfType<MinimapMarker>());
            EngineHost.Step(0.02f);
            Assert.NotNull(Object.FindObjectOfType<MinimapMarker>());
        }

        [Fact]
        public void ParkedCarComesBackOnceItsSpotIsOutOfTheCamerasReach()
        {
            var camera = StartGame();
            ParkedCar();

            // The explosion is 2 units from the car at z = 10 and does 60 damage at both center
            // and edge, so the car gets the same damage wherever the falloff puts it.
            Spawn(@"{'name': 'Blast', 'position': [0, 0, 8], 'components': [{'type': 'Uncle.Explosion', 'fields': {'centerDamage': 60, 'edgeDamage': 60}}]}");
            EngineHost.Run(7f);
            Assert.Null(Object.FindObjectOfType<StaticVehicle>());
            // Moving the camera to z = -55 puts it 65 units from the car's spot. One step after
            // that the copy appears with the original position and parent.
            camera.transform.position = new Vector3(0, 0, -55);
            EngineHost.Step(0.02f);
            var copy = Object.FindObjectOfType<StaticVehicle>();
            Assert.Equal(new Vector3(0, 0, 10), copy.transform.position);
            Assert.Equal("Street", copy.transform.parent.name);
        }

        [Fact]
        public void InMultiplayerTheParkedCarComesBackAfterSixSeconds()
        {
            StartGame();
            Get<GameService>().ChangeMode(GameService.Mode.MultiPlayer);
            var car = ParkedCar();

            // Here the camera stays at the origin, 10 units from the spot. The assertions bracket
            // the return between 5.9 and 6.1 seconds after the damage.
            car.Damage(DamageType.Explosion, 100);
            EngineHost.Run(5.9f);
            Assert.Null(Object.FindObjectOfType<StaticVehicle>());
            EngineHost.Run(0.2f);
            Assert.NotNull(Object.FindObjectOfType<StaticVehicle>());
        }

        private static Camera StartGame()
        {
            // The MainCamera tag is what makes Camera.main return this camera.
            var camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            Get<GameService>().RegisterCommunicationChannel(new EventDispatcher());
            new GameObject("Missions").AddComponent<MissionSystem>();
            Spawn(@"{'name': 'Spawner', 'components': [{'type': 'Uncle.CharacterSpawner', 'fields': {'characters': [{'$asset': 'Characters/Solo'}]}}]}");
            // 1.5 seconds is enough for the service to report loaded and for the character spawner
            // to produce the local player.
            EngineHost.Run(1.5f);
            Assert.True(Get<GameService>().IsLoaded);
            Assert.NotNull(EntityUtils.GetLocalPlayer());
            return camera;
        }

        private static StaticVehicle ParkedCar()
        {
            // Placed at (0,0,10) under a new Street object; the respawn test expects exactly that
            // position and parent on the copy.
            var car = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Vehicles/ParkedCar"), new Vector3(0, 0, 10), Quaternion.identity);
            car.transform.SetParent(new GameObject("Street").transform);
            car.GetComponent<StaticVehicle>().SetID("car1");
            // One step lets the car's components start before a test damages it or moves the
            // camera.
            EngineHost.Step(0.02f);
            return car.GetComponent<StaticVehicle>();
        }
    }
}

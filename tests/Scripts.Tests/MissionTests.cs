/*
 * Tests mission briefing texts, mission tracking, the score screen, saved progress, and the
 * deliverable and escaping-target objectives. Briefing data is parsed from JSON by the Briefing
 * helper, and Route builds a two-node route from the origin to a chosen end point. UseMetricSystem
 * edits the loaded localization sheet so that distance texts switch between metres and feet. Most
 * tests create a player and a MissionSystem, step one frame, and then drive the mission by
 * invoking global events such as EntityInPlaceEvent, ObjectCollectedEvent and EntityDiedEvent,
 * stepping again before each check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sticky.Utils;
using Sticky.Utils.UI;
using Uncle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Scripts.Tests
{
    public class MissionTests : EngineTest
    {
        [Fact]
        public void BriefingReadsTheDataTheDistrictsAndTheRecommendedWeapon()
        {
            // The briefing's start location (110, 0, 5) lies about 11 units from this district's
            // centre, well inside its 50-unit size, so the location resolves to "Mitte".
            Spawn(@"{'name': 'Mitte', 'position': [100, 0, 0], 'components': [{'type': 'Uncle.District',
                'fields': {'size': [50, 10, 50], 'displayName': {'value': {'$type': 'Sticky.Utils.UnlocalizedStringItem', 'text': 'Mitte'}}}}]}");
            var data = Briefing(@"{'missionType': 'Elimination', 'strings': [{'key': 'targetType', 'value': 'Officer'}],
                'ints': [{'key': 'recommendedWeapon', 'value': 3}, {'key': 'targetCount', 'value': 2}],
                'vector3s': [{'key': 'startLocation', 'value': {'x': 110, 'y': 0, 'z': 5}}]}");
            Get<LocalizationService>();
            // Every generated text must be free of '/' for both characters. A sheet/key string,
            // such as the description asserted below, contains one.
            foreach (var character in new[] { CharacterID.Solo, CharacterID.Kuryakin })
            {
                Get<PlayerDataService>().Instance.SelectedCharacter = character;
                var texts = new[] { MissionType.Elimination, MissionType.Delivery, MissionType.Prevention, MissionType.LastManStanding }
                    .Select(type => MissionBriefingParser.ParseGoal(type).Value).Concat(new[] { MissionBriefingParser.ParseDescriptionIntro().Value,
                        MissionBriefingParser.ParseIntelIntro().Value, MissionBriefingParser.ParseName(MissionType.Elimination).Value,
                        MissionBriefingParser.ParseReccomendedCourseOfAction(data).Value }).Concat(WeaponDatabase.GetWeapons(WeaponSet.Solo).Select(weapon => weapon.PickupText.Value));
                Assert.DoesNotContain(texts, text => text.Contains('/'));
            }

            // These checks run with Kuryakin still selected from the last pass of the loop. That
            // is why the intro addresses Kuryakin and the last-man-standing goal names Solo.
            Assert.Equal("Missions/briefing_description_elimination_officer", MissionBriefingParser.ParseDescription(data).Value);
            Assert.Equal("Collect the intel and deliver it.", MissionBriefingParser.ParseGoal(MissionType.Delivery).Value);
            Assert.Equal("Defeat Solo.", MissionBriefingParser.ParseGoal(MissionType.LastManStanding).Value);
            Assert.Equal("Kuryakin, learn the ropes before your first mission.", MissionBriefingParser.ParseDescriptionIntro().Value);
            Assert.Equal("MISSION BRIEFING", MissionBriefingParser.ParseName(MissionType.Intro).Value);
            Assert.Equal("Mitte", MissionBriefingParser.ParseStartLocation(data).Value);
            // The data has no destination, so the destination text is empty. It also has no
            // guardCount, so the guard count reads as 0.
            Assert.Equal("", MissionBriefingParser.ParseDestinationLocation(data).Value);
            Assert.Equal("2 targets, 0 guards", MissionBriefingParser.ParseIntel(new UnlocalizedStringItem(MissionBriefingParser.ParseTargetCount(data) + " targets"),
                new UnlocalizedStringItem(MissionBriefingParser.ParseGuardCount(data) + " guards")).Value);
            // Order matters here. Empty data yields Pistol at first, but once data with a
            // recommended weapon has been parsed, empty data yields Sniper rifle too, so the
            // parser keeps the last weapon it read.
            Assert.Equal("Pistol", MissionBriefingParser.ParseRecommendedWeapon(Briefing(@"{}")).Value);
            Assert.Equal("Sniper rifle", MissionBriefingParser.ParseRecommendedWeapon(data).Value);
            Assert.Equal("Sniper rifle", MissionBriefingParser.ParseRecommendedWeapon(Briefing(@"{}")).Value);
        }

        [Fact]
        public void BriefingRefusesAnUnknownCharacterMissionTypeOrPlace()
        {
            // Tutorial has no goal text, and a start location with no district around it throws. A
            // character id outside the known ones makes the character-dependent texts throw.
            Assert.Throws<ArgumentException>(() => MissionBriefingParser.ParseGoal(MissionType.Tutorial));
            Assert.Throws<Exception>(() => MissionBriefingParser.ParseStartLocation(
                Briefing(@"{'vector3s': [{'key': 'startLocation', 'value': {'x': 1, 'y': 0, 'z': 1}}]}")));
            Get<PlayerDataService>().Instance.SelectedCharacter = (CharacterID)7;
            Assert.Throws<ArgumentException>(() => MissionBriefingParser.ParseDescriptionIntro());
            Assert.Throws<ArgumentException>(() => MissionBriefingParser.ParseGoal(MissionType.LastManStanding));
        }

        [Fact]
        public void MissionInfoFollowsTheCurrentMission()
        {
            var player = FlowTests.Player();
            new GameObject("Missions").AddComponent<MissionSystem>();
            EngineHost.Step(0.02f);
            // A MissionInfo created after the first frame already sees the Intro mission.
            var info = new GameObject("Info").AddComponent<MissionInfo>();
            Assert.Equal("Intro", info.CurrentMissionData.MissionName);

            GlobalEvents.Invoke(new EntityInPlaceEvent(player));
            EngineHost.Step(0.02f);
            // The data is dropped on disable and present again on enable, which is how it picks up
            // Tutorial after the intro's place was reached.
            info.enabled = false;
            Assert.Null(info.CurrentMissionData);
            info.enabled = true;
            Assert.Equal("Tutorial", info.CurrentMissionData.MissionName);
        }

        [Fact]
        public void ScoreScreenFillsOneRowPerSubscoreHalfASecondApartThenShowsTheTotal()
        {
            var player = FlowTests.Player();
            new GameObject("Missions").AddComponent<MissionSystem>();
            EngineHost.Step(0.02f);
            var enemy = Spawn(@"{'name': 'Enemy', 'components': [{'type': 'Sticky.Utils.Entity', 'fields': {'tags': ['Enemy']}}]}");
            // One enemy killed by the player, followed by reaching the intro's place, gives a
            // mission subscore of 1000 and a kills subscore of 100.
            GlobalEvents.Invoke(new EntityDiedEvent(new DamageInfo(player, enemy.GetComponent<Entity>(), DamageType.Projectile, 100)));
            GlobalEvents.Invoke(new EntityInPlaceEvent(player));
            EngineHost.Step(0.02f);
            var screen = Spawn(@"{'name': 'Score', 'components': [{'type': 'Uncle.MissionScoreDisplayer', 'fields': {'totalScoreField': {'$ref': 'Total'},
                'subscoreEntry': {'$ref': 'Rows/Row'}, 'subscoreTitleMapping': [{'subscoreID': 'mission', 'localizationSheet': 'Score', 'localizationKey': 'mission'},
                {'subscoreID': 'kills', 'localizationSheet': 'Score', 'localizationKey': 'kills'}]}}], 'children': [" + Label("Total") + @", {'name': 'Rows', 'children': [
                {'name': 'Row', 'components': [{'type': 'Sticky.Utils.UI.MissionSubscoreEntry', 'fields': {'title': {'$ref': 'Rows/Row/Title'}, 'value': {'$ref': 'Rows/Row/Value'}}}],
                'children': [" + Label("Title") + ", " + Label("Value") + "]}]}]}");
            var rows = screen.GetComponentsInChildren<MissionSubscoreEntry>(true);
            Func<string> total = () => screen.transform.Find("Total").GetComponent<Text>().text;

            // Rows appear half a second apart. At 0.6 s only the mission row is shown and the
            // total is 1000. By 1.1 s the kills row is visible and the total is 1100 (1000 + 100).
            // Titles come from the Score sheet mapping and read SCORE/MISSION and SCORE/KILLS.
            screen.GetComponent<MissionScoreDisplayer>().Initialize();
            EngineHost.Run(0.6f);
            Assert.Equal("1000", total());
            Assert.False(rows[1].gameObject.activeSelf);
            EngineHost.Run(0.5f);
            Assert.True(rows[1].gameObject.activeSelf);
            Assert.Equal("1100", total());
            Assert.Equal(new[] { "SCORE/MISSION", "1000", "SCORE/KILLS", "100" }, rows.SelectMany(r => r.GetComponentsInChildren<Text>(true)).Select(t => t.text));
        }

        [Fact]
        public void MissionProgressIsSavedLoadedAndReconciledWithTheLibrary()
        {
            // Progress is kept per character: Solo's save loads back intact, while Kuryakin's load
            // finds no progress.
            var saved = new PlayerDataMission(CharacterID.Solo) { PassedTutorial = true, ProgressIndex = 3 };
            saved.MissionData[MissionType.Delivery] = 2;
            saved.Save();
            var loaded = new PlayerDataMission(CharacterID.Solo);
            loaded.Load();
            var other = new PlayerDataMission(CharacterID.Kuryakin);
            other.Load();

            Assert.True(loaded.PassedTutorial);
            Assert.Equal(3, loaded.ProgressIndex);
            // The loaded data holds one entry for every MissionType, compared in key order, all 0
            // except Delivery's 2.
            Assert.Equal(Enum.GetValues(typeof(MissionType)).Cast<MissionType>().Select(t => t == MissionType.Delivery ? 2 : 0), loaded.MissionData.OrderBy(p => p.Key).Select(p => p.Value));
            Assert.Equal(0, other.ProgressIndex + other.MissionData.Values.Sum());

            // ClearData resets both the in-memory object and the stored copy, as the fresh load
            // afterwards shows.
            loaded.ClearData();
            var cleared = new PlayerDataMission(CharacterID.Solo);
            cleared.Load();
            Assert.False(cleared.PassedTutorial || loaded.PassedTutorial);
            Assert.Equal(0, cleared.ProgressIndex + cleared.MissionData.Values.Sum() + loaded.ProgressIndex);
        }

        [Fact]
        public void DeliverableIsCollectedThenDeliveredToTheMarker()
        {
            var events = new List<object>();
            GlobalEvents.Subscribe<ObjectCollectedEvent>(e => events.Add(e.Object));
            GlobalEvents.Subscribe<EntityInPlaceEvent>(e => events.Add(e.Entity));
            var player = FlowTests.Player();
            var intel = new GameObject("Intel");
            intel.transform.position = new Vector3(5, 0, 0);
            // The route's last node, (20, 0, 0), is the delivery point.
            var deliverable = new MarkAsDeliverable();
            deliverable.Apply(intel, Route(new Vector3(20, 0, 0)));

            EngineHost.Run(0.1f);
            Assert.Empty(events);
            // At 0.9 units from the intel the player collects it. The intel is deactivated, a
            // collected event is raised and a minimap marker appears at the route's end. Standing
            // 1 unit from that end then delivers, which raises EntityInPlaceEvent for the player.
            player.transform.position = new Vector3(5, 0, 0.9f);
            EngineHost.Run(0.1f);
            Assert.Equal(new object[] { intel }, events);
            Assert.False(intel.activeSelf);
            Assert.Equal(new Vector3(20, 0, 0), Object.FindObjectOfType<MinimapMarker>().transform.position);
            player.transform.position = new Vector3(20, 0, 1);
            EngineHost.Run(0.1f);
            Assert.Equal(new object[] { intel, player }, events);
            // CleanUp removes the marker within one frame.
            deliverable.CleanUp();
            EngineHost.Step(0.02f);
            Assert.Null(Object.FindObjectOfType<MinimapMarker>());
        }

        [Theory]
        [InlineData(true, "Target escaping: 20 m")]
        [InlineData(false, "Target escaping: 67 ft")]
        public void EscapingTargetShowsItsDistanceThenBoardsTheCarAtItsDestination(bool metric, string text)
        {
            // The target starts at z −0.7, which is 20.7 units from its destination at z 20. The
            // notice shows 20 m, and 20.7 m is about 67.9 ft, shown as 67, so both units truncate.
            UseMetricSystem(metric);
            var inPlace = new List<Entity>();
            GlobalEvents.Subscribe<EntityInPlaceEvent>(e => inPlace.Add(e.Entity));
            // The car stands 1 unit beyond the destination, and the target boards it once it
            // arrives.
            Spawn(@"{'name': 'Car', 'position': [0, 0, 21], 'components': [{'type': 'Uncle.InteractiveVehicle'}], 'children': [{'name': 'Door', 'components': [{'type': 'Uncle.VehicleDoor'}]}]}");
            var target = Spawn(@"{'name': 'Target', 'position': [0, 0, -0.7], 'components': [{'type': 'Sticky.Utils.Entity', 'fields': {'tags': ['Enemy']}}, {'type': 'AI.Characteristics'}, {'type': 'Uncle.CharacterVehicleController'}]}");
            // Apply stores the route's last node in the target's characteristics as
            // TargetDestination.
            new PassTargetDestination().Apply(target, Route(new Vector3(0, 0, 20)));
            Assert.Equal(new Vector3(0, 0, 20), target.GetComponent<AI.Characteristics>().GetVector3("TargetDestination"));

            // The notice appears within 1.1 s. Moving the target onto its destination raises
            // EntityInPlaceEvent once for it and seats it in the car.
            EngineHost.Run(1.1f);
            Assert.Equal(text, Object.FindObjectOfType<Text>().text);
            target.transform.position = new Vector3(0, 0, 20);
            EngineHost.Run(0.1f);
            Assert.Equal(new[] { target.GetComponent<Entity>() }, inPlace);
            Assert.Equal(CharacterVehicleController.State.Seated, target.GetComponent<CharacterVehicleController>().CurrentState);
        }

        [Fact]
        public void EscapingTargetCleanedUpBeforeItArrivesClosesItsNotice()
        {
            var objective = new PassTargetDestination();
            objective.Apply(Spawn(@"{'name': 'Target', 'components': [{'type': 'Sticky.Utils.Entity'}, {'type': 'AI.Characteristics'}]}"), Route(new Vector3(0, 0, 20)));
            EngineHost.Run(1.1f);
            Assert.NotNull(Object.FindObjectOfType<Text>());
            // After CleanUp the notice is gone within 3.1 s, even though the target never arrived.
            objective.CleanUp();
            EngineHost.Run(3.1f);
            Assert.Null(Object.FindObjectOfType<Text>());
        }

        [Fact]
        public void EscapingTargetAlreadyAtItsDestinationBoardsWithoutANotice()
        {
            Spawn(@"{'name': 'Car', 'position': [0, 0, 21], 'components': [{'type': 'Uncle.InteractiveVehicle'}], 'children': [{'name': 'Door', 'components': [{'type': 'Uncle.VehicleDoor'}]}]}");
            var target = Spawn(@"{'name': 'Target', 'position': [0, 0, 20], 'components': [{'type': 'Sticky.Utils.Entity', 'fields': {'tags': ['Enemy']}}, {'type': 'AI.Characteristics'}, {'type': 'Uncle.CharacterVehicleController'}]}");
            new PassTargetDestination().Apply(target, Route(new Vector3(0, 0, 20)));

            // A target that starts on its destination is seated within 2 s, and no distance notice
            // is left in the scene.
            EngineHost.Run(2f);

            Assert.Equal(CharacterVehicleController.State.Seated, target.GetComponent<CharacterVehicleController>().CurrentState);
            Assert.Null(Object.FindObjectOfType<Text>());
        }

        /// <summary>
        /// Lets tests write JSON with single quotes. Each one is swapped for a double quote before
        /// parsing, so no value can contain an apostrophe.
        /// </summary>
        private static MissionBriefingData Briefing(string json)
        {
            return JSON.ToObject<MissionBriefingData>(json.Replace('\'', '"'));
        }

        /// <summary>
        /// Builds a two-node route from the origin to last. Each node is parented before GetLast is
        /// called, so the position is set on the node just added.
        /// </summary>
        private static Route Route(Vector3 last)
        {
            var route = new GameObject("Route").AddComponent<Route>();
            foreach (var position in new[] { Vector3.zero, last })
            {
                new GameObject("Node").transform.SetParent(route.transform);
                route.GetLast().position = position;
            }

            return route;
        }

        /// <summary>
        /// Returns the description of a UI text with a LocalizedText, under the given name, for
        /// embedding in Spawn strings.
        /// </summary>
        private static string Label(string name)
        {
            return "{'name': '" + name + "', 'components': [{'type': 'UnityEngine.UI.Text'}, {'type': 'Sticky.Utils.LocalizedText'}]}";
        }

        /// <summary>
        /// Fetching LocalizationService first loads the sheets. The Game sheet's use_metric_system
        /// entry is then overwritten with "True" or "False" through the private static sheets
        /// field.
        /// </summary>
        private static void UseMetricSystem(bool metric)
        {
            Get<LocalizationService>();
            var sheets = (Dictionary<string, Dictionary<string, string>>)typeof(global::Localization).GetField("sheets", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            sheets["Game"]["use_metric_system"] = metric.ToString();
        }
    }
}

/*
 * Checks HUD and UI behaviour on objects built in the test engine. Scene objects come from
 * JSON-like descriptions passed to Spawn, the clock is advanced with EngineHost.Step or Run, and
 * results are read back from transforms, UI components and visibility rules. The visibility-rule
 * tests share a pattern: Validate is false on an empty scene, then the test adds a player and the
 * objects the rule looks for, and flips one condition at a time. The distance-label theory
 * overwrites a localization setting through reflection to switch between metric and imperial
 * units.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Sticky.Utils;
using Uncle;
using Uncle.VisibilityRules;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Scripts.Tests
{
    public class HudTests : EngineTest
    {
        [Fact]
        public void BillboardAndSkydomeFollowTheMainCamera()
        {
            var camera = MainCamera();
            // The camera is turned 90° so that the rotation the billboard copies is not the
            // identity.
            camera.transform.rotation = Quaternion.Euler(0, 90, 0);
            var billboard = Spawn(@"{'name': 'Billboard', 'position': [0, 0, 10], 'components': [{'type': 'UnityEngine.Canvas'}, {'type': 'Uncle.BillboardUIElement'}]}");
            var sky = Spawn(@"{'name': 'Sky', 'position': [0, 5, 0], 'components': [{'type': 'Sticky.Utils.Skydome'}]}");

            // The sky keeps its own height of 5 but takes the camera's x and z, which gives (3, 5,
            // 4). The billboard, about 6.8 units from the camera, copies the camera's rotation and
            // stays visible.
            camera.transform.position = new Vector3(3, 1, 4);
            EngineHost.Step(0.02f);
            Assert.Equal(camera.transform.rotation, billboard.transform.rotation);
            Assert.True(billboard.GetComponent<Canvas>().enabled);
            Assert.Equal(new Vector3(3, 5, 4), sky.transform.position);
            // At about 56 units from the camera (√(9 + 1 + 3136)) the billboard's canvas is
            // switched off. The cutoff lies somewhere between the two distances used here.
            billboard.transform.position = new Vector3(0, 0, 60);
            EngineHost.Step(0.02f);
            Assert.False(billboard.GetComponent<Canvas>().enabled);
        }

        [Fact]
        public void BlinkFadesTheImagesOfAnIdentifierUntilStopped()
        {
            // The empty $ref points the element's image field at the spawned root itself, in the
            // same way that a path such as 'Rows/Row' elsewhere refers to a child below the root.
            var image = Spawn(@"{'name': 'Map', 'components': [{'type': 'UnityEngine.UI.Image'}, {'type': 'Uncle.BlinkableElement', 'fields': {'identifier': 'map', 'image': {'$ref': ''}}}]}").GetComponent<Image>();
            var blink = Get<BlinkableService>();

            // Alpha falls from opaque toward zero: between 0.3 and 0.5 after 0.4 s, and at most
            // 0.2 after 0.9 s. Once the blink is stopped, alpha ends at 0 rather than returning to
            // opaque.
            blink.StartBlink("map");
            EngineHost.Run(0.4f);
            Assert.InRange(image.color.a, 0.3f, 0.5f);
            EngineHost.Run(0.5f);
            Assert.InRange(image.color.a, 0f, 0.2f);
            blink.StopBlink("map");
            EngineHost.Run(0.2f);
            Assert.Equal(0f, image.color.a);
        }

        [Theory]
        [InlineData(true, "20 m")]
        [InlineData(false, "65 ft")]
        public void MinimapLabelShowsTheDistanceToItsTargetInTheLanguagesUnits(bool metric, string text)
        {
            // Fetching the service first loads the sheets. The private static sheets dictionary is
            // then edited so that the Game sheet's use_metric_system entry holds "True" or
            // "False", the text that bool.ToString produces.
            Get<LocalizationService>();
            ((Dictionary<string, Dictionary<string, string>>)typeof(global::Localization).GetField("sheets", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))["Game"]["use_metric_system"] = metric.ToString();
            MainCamera();
            FlowTests.Player();
            // The marker sits 20 units out, which matches the metric text. 20 m is about 65.6 ft
            // and the imperial case expects 65, so the shown value is truncated, not rounded.
            var marker = ((GameObject)Object.Instantiate(Resources.Load("DestinationMarker"), new Vector3(0, 0, 20), Quaternion.identity)).GetComponent<MinimapMarker>();
            var label = Spawn(@"{'name': 'Label', 'components': [{'type': 'UnityEngine.UI.Text'}, {'type': 'Sticky.Utils.LocalizedText'}, {'type': 'Uncle.MinimapDistanceTrackElement'}]}");
            label.GetComponent<MinimapDistanceTrackElement>().SetTarget(marker.transform);
            label.GetComponent<MinimapDistanceTrackElement>().SetMarker(marker);

            EngineHost.Step(0.02f);
            Assert.Equal(text, label.GetComponent<Text>().text);
            Assert.Equal(new Vector3(0, 200, 0), label.transform.localPosition);
            // Hiding the marker's renderer hides the label text. Destroying the marker removes the
            // label within a few frames, and Unity's overloaded == then reports the destroyed
            // label as null.
            marker.Renderer.enabled = false;
            EngineHost.Step(0.02f);
            Assert.False(label.GetComponent<Text>().enabled);
            Object.Destroy(marker.gameObject);
            EngineHost.Run(0.06f);
            Assert.True(label == null);
        }

        [Fact]
        public void StatsDisplayStretchesOverItsRootAndItsBarsEaseToTheSpentSkillPoints()
        {
            // Stealth starts at level 1, stored in player prefs under a key prefixed with the
            // character id.
            PlayerPrefs.SetInt("Solo/upgrade_Stealth", 1);
            // Write's result is used as the $asset for the menu's stats prefab, and the spawned
            // copy becomes the menu's first child.
            var stats = Write(@"{'prefab': {'name': 'Stats', 'components': [{'type': 'UnityEngine.RectTransform', 'fields': {'m_AnchorMin': [0, 0], 'm_AnchorMax': [1, 1], 'm_SizeDelta': [-8, -8]}},
                {'type': 'Uncle.CharacterStatsDisplayUnit', 'fields': {'buttons': [{'$ref': 'Spend'}]}}], 'children': [{'name': 'Spend'},
                {'name': 'Bar', 'components': [{'type': 'UnityEngine.RectTransform', 'fields': {'m_SizeDelta': [20, 200]}}, {'type': 'Uncle.CharacterUpgradeBarDisplayer',
                'fields': {'allowUpdate': true, 'upgradeType': 'Stealth', 'bounds': {'$ref': 'Bar'}, 'filling': {'$ref': 'Bar/Fill'}, 'animate': true, 'animationTime': 1}}],
                'children': [{'name': 'Fill', 'components': [{'type': 'UnityEngine.RectTransform'}]}]}]}}");
            var menu = Spawn(@"{'name': 'Menu', 'components': [{'type': 'UnityEngine.RectTransform', 'fields': {'m_SizeDelta': [300, 400]}},
                {'type': 'Uncle.SpawnCharacterStatsDisplay', 'fields': {'upgradeStatsDisplayRoot': {'$ref': ''}, 'upgradeStatsDisplayPrefab': {'$asset': '" + stats + "'}}}]}");
            var display = menu.transform.GetChild(0);
            var fill = (RectTransform)display.Find("Bar/Fill");

            // The display fills the menu's 400-unit height even though the prefab asks for an
            // 8-unit inset, and its Spend button starts inactive.
            Assert.Equal(400, ((RectTransform)display).rect.height);
            Assert.False(display.Find("Spend").gameObject.activeSelf);
            // The bar is 200 high. Level 1 gives a fill of 40 and level 3 gives 120, so each level
            // adds 40. With an animationTime of 1, the fill is still between 80 and 119 halfway
            // through and reaches 120 within 1.1 s.
            Assert.Equal(40, fill.sizeDelta.y);
            PlayerPrefs.SetInt("Solo/upgrade_Stealth", 3);
            GlobalEvents.Invoke(new PlayerSpendSkillPointEvent(PlayerDataUpgradeType.Stealth));
            EngineHost.Run(0.5f);
            Assert.InRange(fill.sizeDelta.y, 80, 119);
            EngineHost.Run(0.6f);
            Assert.Equal(120f, fill.sizeDelta.y, 0.1f);
        }

        [Fact]
        public void BothCharactersHaveADescriptionAPortraitAndAnOutfit()
        {
            foreach (var id in new[] { "Solo", "Kuryakin" })
            {
                // Each character asset must load from Resources with a non-empty description, a
                // portrait at index 0 and an outfit at index 1.
                var details = Resources.Load<CharacterDetails>("Characters/" + id);
                Assert.NotEmpty(details.Description.Value);
                Assert.NotNull(details.GetPortrait(0));
                Assert.NotNull(details.GetOutfit(1));
            }
        }

        [Fact]
        public void ProgressBarDrawingLeavesTheGuiColourAsItWas()
        {
            // A half-transparent colour is set first, so a colour restored by the draw call can be
            // told apart from one reset to plain white.
            GUI.color = new Color(1, 1, 1, 0.5f);
            GUIUtils.DrawProgressBar(new Rect(0, 0, 100, 10), 0.5f, Color.green, Color.black, GUIUtils.Direction.Vertical);
            Assert.Equal(new Color(1, 1, 1, 0.5f), GUI.color);
        }

        [Fact]
        public void VehicleButtonsFollowWhereThePlayerSits()
        {
            var enter = new CanEnterVehicle();
            var exit = new CanExitVehicle();
            // Without a player, neither rule holds.
            Assert.False(enter.Validate() || exit.Validate());
            var player = FlowTests.Player();
            // The door sits at world x = 1, because its local offset of −1 is added to the car's x
            // of 2.
            Spawn(@"{'name': 'Car', 'position': [2, 0, 0], 'components': [{'type': 'Uncle.InteractiveVehicle'}], 'children': [{'name': 'Door', 'position': [-1, 0, 0], 'components': [{'type': 'Uncle.VehicleDoor'}]}]}");

            Assert.True(enter.Validate());
            Assert.False(exit.Validate());
            // Once the player is seated, the enter rule turns off and the exit rule turns on.
            player.GetComponent<CharacterVehicleController>().TryEnterVehicle();
            Assert.False(enter.Validate());
            Assert.True(exit.Validate());
        }

        [Fact]
        public void FenceButtonNeedsTheLaserCutterAndAFenceInReach()
        {
            var rule = new CanCutFence();
            Assert.False(rule.Validate());
            FlowTests.Player();
            // The fence is found by its tag. At 1 unit it counts as in reach and at 5 units it
            // does not, and the laser cutter must also be unlocked for the rule to hold.
            var fence = new GameObject("Fence") { tag = PlayerCuttableFenceController.CUTTABLE_FENCE_TAG };
            fence.transform.position = new Vector3(1, 0, 0);

            Assert.False(rule.Validate());
            Get<UnlockableService>().GetUnlockable(UnlockableItem.LaserCutter).Unlock();
            Assert.True(rule.Validate());
            fence.transform.position = new Vector3(5, 0, 0);
            Assert.False(rule.Validate());
        }

        [Fact]
        public void ExplosivesButtonsFollowTheEquippedChargesAndTheContainers()
        {
            var place = new CanPlaceExplosives();
            var detonate = new CanDetonateExplosives();
            Assert.False(place.Validate() || detonate.Validate());
            var combat = FlowTests.Player().GetComponent<EntityCombatController>();
            new GameObject("Car").AddComponent<ExplosivesContainer>().transform.position = new Vector3(1, 0, 0);

            Assert.False(place.Validate());
            // Equipping charges with a container 1 unit away allows placing. The first use places
            // a charge, which turns placing off and detonating on. The second use detonates the
            // charge, which turns detonating off and leaves an Explosion in the scene.
            combat.Equip(WeaponTypes.EXPLOSIVES, true);
            Assert.True(place.Validate());
            Assert.False(detonate.Validate());
            combat.StartUseWeapon();
            EngineHost.Step(0.02f);
            Assert.False(place.Validate());
            Assert.True(detonate.Validate());
            MainCamera();
            combat.StopUseWeapon();
            combat.StartUseWeapon();
            EngineHost.Step(0.02f);
            Assert.False(detonate.Validate());
            Assert.NotNull(Object.FindObjectOfType<Explosion>());
        }

        [Fact]
        public void MultiplayerButtonWaitsUntilTheTutorialIsOver()
        {
            // Validate stays false through the tutorial steps (reach a place, collect an object,
            // reach again) and turns true only after the third. A frame is stepped after each
            // event.
            var rule = new AllowMultiplayer();
            Assert.False(rule.Validate());
            var player = FlowTests.Player();
            new GameObject("Missions").AddComponent<MissionSystem>();
            EngineHost.Step(0.02f);

            Action reach = () => GlobalEvents.Invoke(new EntityInPlaceEvent(player));
            Action collect = () => GlobalEvents.Invoke(new ObjectCollectedEvent(player.gameObject));
            foreach (var step in new[] { reach, collect, reach })
            {
                Assert.False(rule.Validate());
                step();
                EngineHost.Step(0.02f);
            }

            Assert.True(rule.Validate());
        }

        /// <summary>
        /// Camera.main looks cameras up by the MainCamera tag, so the new camera becomes the main
        /// one.
        /// </summary>
        private static Camera MainCamera()
        {
            return new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        }
    }
}

/*
 * Tests the unlock system: entering codes through flow layers, activation rules in
 * UnlockableService, persistence across an engine reset, packages, and the area, vehicle, weapon
 * and menu components that react to unlocks. Most tests build a GameObject while it is inactive,
 * fill private fields with FlowTests.Set, and only then activate it, so the components start with
 * their references in place. Unlockable assets are loaded by name from the Resources folder
 * Unlockables. The service reached through Get is shared state that every test reads or changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Sticky.Utils;
using Sticky.Utils.Flow;
using Sticky.Utils.Services;
using Uncle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Scripts.Tests
{
    public class UnlockTests : EngineTest
    {
        [Fact]
        public void RightCodeUnlocksItsItemAndShowsItsName()
        {
            // The correct code pushes the success layer, whose text shows the item's display name.
            // The unlock is also written to the selected character's data.
            var stack = EnterCode("LASERCUTTER");

            Assert.StartsWith("Success", stack.Peek().name);
            Assert.Equal("Laser Cutter", stack.Peek().GetComponent<Text>().text);
            Assert.True(Get<UnlockableService>().IsEnabled(UnlockableItem.LaserCutter));
            Assert.True(Get<PlayerDataService>().SelectedCharacterData.GameUnlocks.HasKey(UnlockableItem.LaserCutter));
        }

        [Fact]
        public void WrongCodeShowsTheFailLayer()
        {
            // The code is missing one letter, so the fail layer is shown and the item stays
            // locked.
            var stack = EnterCode("LASERCUTTR");

            Assert.StartsWith("Fail", stack.Peek().name);
            Assert.False(Get<UnlockableService>().GetUnlockable(UnlockableItem.LaserCutter).IsUnlocked);
        }

        [Fact]
        public void ActivatingEnablesAnItemForAllowedCharactersAndDisablesItsRivals()
        {
            var service = Get<UnlockableService>();
            var changed = new List<UnlockableItem>();
            // The list only collects change notifications for BlackSuits.
            service.SubscribeOnChanged(changed.Add, UnlockableItem.BlackSuits);

            service.Activate(UnlockableItem.BlackSuits);
            Assert.True(service.IsEnabled(UnlockableItem.BlackSuits));
            // Activating the spy suit turns BlackSuits off, so the two items exclude each other,
            // and the listener is told of the change.
            service.Activate(UnlockableItem.SoloSpySuit);
            Assert.False(service.IsEnabled(UnlockableItem.BlackSuits));
            Assert.NotEmpty(changed);

            // An activated item can be unlocked without being allowed. In that case it stays
            // disabled unless Activate is given true as its second argument.
            service.Activate(UnlockableItem.IllyaSpySuit);
            Assert.True(service.GetUnlockable(UnlockableItem.IllyaSpySuit).IsUnlocked);
            Assert.False(service.IsAllowed(UnlockableItem.IllyaSpySuit));
            Assert.False(service.IsEnabled(UnlockableItem.IllyaSpySuit));
            service.Activate(UnlockableItem.IllyaSpySuit, true);
            Assert.True(service.IsEnabled(UnlockableItem.IllyaSpySuit));
        }

        [Fact]
        public void UnlocksAreKeptAcrossARestart()
        {
            Get<UnlockableService>().Activate(UnlockableItem.Harbor);

            // After the reset, the service locator's private static instance is cleared by
            // reflection so Get builds new services. Those services must reload Harbor from stored
            // state, while SportsCar, never activated, stays off.
            EngineHost.Reset();
            typeof(ServiceLocator).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Assert.True(Get<UnlockableService>().IsEnabled(UnlockableItem.Harbor));
            Assert.False(Get<UnlockableService>().IsEnabled(UnlockableItem.SportsCar));
        }

        [Fact]
        public void PackageUnlocksAndLocksItsContents()
        {
            // The package is built at runtime and its private packageContents field is set
            // directly. Unlock and Lock then carry over to both contained assets as well as the
            // package itself.
            var package = ScriptableObject.CreateInstance<UnlockablePackage>();
            package.name = "Pack";
            var contents = new[] { Asset("Harbor"), Asset("SportsCar") };
            FlowTests.Set(package, "packageContents", contents);

            package.Unlock();
            Assert.True(contents[0].IsUnlocked && contents[1].IsUnlocked && package.IsUnlocked);
            package.Lock();
            Assert.False(contents[0].IsUnlocked || contents[1].IsUnlocked || package.IsUnlocked);
        }

        [Fact]
        public void AreaBlockadeOpensWhenItsAreaIsUnlocked()
        {
            // The blockade starts active because Harbor is still locked, and activating Harbor
            // hides it at once.
            var blockade = Area();
            Assert.True(blockade.activeSelf);

            Get<UnlockableService>().Activate(UnlockableItem.Harbor);

            Assert.False(blockade.activeSelf);
        }

        [Fact]
        public void UnlockedAreaIsBlockedAgainInMultiplayer()
        {
            // Creates the minimal game flow (missions, spawner and a Game layer running
            // StartGameAction) so that the multiplayer mode switch has a running game to act on.
            new GameObject("Missions").AddComponent<MissionSystem>();
            FlowTests.Spawner();
            new GameObject("Flow").AddComponent<FlowLayerStack>().PushLayer(FlowTests.Layer("Game", new FlowAction[] { new StartGameAction() }));
            Get<UnlockableService>().Activate(UnlockableItem.Harbor);
            // Harbor is activated before the area exists, so the area starts with its blockade
            // already hidden.
            var blockade = Area();
            Assert.False(blockade.activeSelf);
            // 1.2 seconds lets the game start before the mode change.
            EngineHost.Run(1.2f);

            // Switching to multiplayer puts the blockade back although Harbor is still activated.
            Get<GameService>().ChangeMode(GameService.Mode.MultiPlayer);

            Assert.True(blockade.activeSelf);
        }

        [Fact]
        public void LockedVehicleOpensOnlyOnceItsCodeWasFound()
        {
            var found = new List<UnlockableItem>();
            // Records every found-code event, to check that exactly one arrives and that it names
            // SportsCar.
            GlobalEvents.Subscribe<FoundUnlockItemEvent>(e => found.Add(e.Item));
            // The car stays inactive until the unlocker has its asset and door, and it gets a
            // trigger collider so the player's visit is noticed.
            var car = Inactive("Car");
            var door = new GameObject("Door");
            door.transform.SetParent(car.transform);
            var unlocker = car.AddComponent<VehicleUnlocker>();
            FlowTests.Set(unlocker, "unlockableAsset", Asset("SportsCar"));
            FlowTests.Set(unlocker, "doors", new[] { door });
            car.AddComponent<BoxCollider>().isTrigger = true;
            car.SetActive(true);
            var player = FlowTests.Player();

            Get<LocalizationService>();
            // The first visit, before the code is found, keeps the door hidden and shows the
            // locked message.
            Visit(player);
            Assert.False(door.activeSelf);
            Assert.Equal("This vehicle is locked. Find its code to unlock it.", UnityEngine.Object.FindObjectOfType<Text>().text);
            Get<UnlockMessageService>();
            // The valid SPORTSCAR code event marks the code as found, so the second visit opens
            // the door.
            GlobalEvents.Invoke(new UnlockValidCodeEvent("SPORTSCAR"));
            Visit(player);

            Assert.True(door.activeSelf);
            Assert.Equal(new[] { UnlockableItem.SportsCar }, found);
        }

        [Fact]
        public void UnlockedWeaponCanBeEquippedAndComesWithAmmo()
        {
            var inventory = FlowTests.Player().GetComponent<Inventory>();
            var rack = Inactive("Rack");
            var weapon = rack.AddComponent<Firearm>();
            FlowTests.Set(weapon, "id", 2);
            rack.AddComponent<WeaponUnlockCondition>();
            var unlocker = rack.AddComponent<WeaponUnlocker>();
            // The identifier and lookup types are private nested types, so they and their arrays
            // are created by reflection and filled with FlowTests.Set.
            var identifierType = typeof(WeaponUnlocker).GetNestedType("WeaponUnlockIdentifier", BindingFlags.NonPublic);
            var identifiers = Array.CreateInstance(identifierType, 1);
            object identifier = Activator.CreateInstance(identifierType);
            FlowTests.Set(identifier, "unlockable", Asset("SpecialMachineGun"));
            FlowTests.Set(identifier, "weapon", weapon);
            identifiers.SetValue(identifier, 0);
            FlowTests.Set(unlocker, "unlockables", identifiers);
            var equipper = rack.AddComponent<UnlockedWeaponEquipper>();
            var lookupType = typeof(UnlockedWeaponEquipper).GetNestedType("WeaponLookup", BindingFlags.NonPublic);
            var lookups = Array.CreateInstance(lookupType, 1);
            var lookup = Activator.CreateInstance(lookupType);
            FlowTests.Set(lookup, "UnlockItem", UnlockableItem.SpecialMachineGun);
            // The lookup ties SpecialMachineGun to weapon id 2 of the Solo set, the same id given
            // to the Firearm above.
            FlowTests.Set(lookup, "Weapon", WeaponSet.Solo);
            FlowTests.Set(lookup, "WeaponId", 2);
            lookups.SetValue(lookup, 0);
            FlowTests.Set(equipper, "weaponLookups", lookups);
            rack.SetActive(true);
            Assert.False(weapon.CanEquip());

            Get<UnlockableService>().Activate(UnlockableItem.SpecialMachineGun);

            Assert.True(weapon.CanEquip());
            // Unlocking gives the weapon and also at least 100 machine gun ammo to the player's
            // inventory.
            Assert.True(inventory.GetAmmoAmount(AmmoType.MachineGunAmmo) >= 100);
        }

        [Fact]
        public void MenuRowShowsTheUnlockAndItsToggleEnablesTheItem()
        {
            var row = Inactive("Row");
            row.AddComponent<Image>();
            var unlocked = new GameObject("Unlocked");
            var locked = new GameObject("Locked");
            var toggle = new GameObject("Toggle").AddComponent<Toggle>();
            var enabler = row.AddComponent<UnlockableUIEnabler>();
            FlowTests.Set(enabler, "unlockContainer", unlocked);
            FlowTests.Set(enabler, "lockedContainer", locked);
            FlowTests.Set(enabler, "unlockableAsset", Asset("BlackSuits"));
            FlowTests.Set(enabler, "toggle", toggle);
            FlowTests.Set(enabler, "disableToggle", new GameObject("Off").AddComponent<Toggle>());
            FlowTests.Set(enabler, "unlockIcon", new GameObject("Icon").AddComponent<Image>());
            row.SetActive(true);
            // While BlackSuits is locked the row shows the locked container and hides the unlocked
            // one.
            Assert.False(unlocked.activeSelf);
            Assert.True(locked.activeSelf);

            Get<UnlockableService>().Activate(UnlockableItem.BlackSuits);
            Assert.True(unlocked.activeSelf);
            Assert.True(toggle.isOn);
            // Turning the toggle off is passed back to the service and disables the item.
            toggle.isOn = false;

            Assert.False(Get<UnlockableService>().IsEnabled(UnlockableItem.BlackSuits));
        }

        [Fact]
        public void MenuRowShowsAnItemUnlockedByItsCondition()
        {
            var row = Inactive("Row");
            row.AddComponent<Image>();
            var unlocked = new GameObject("Unlocked");
            var enabler = row.AddComponent<UnlockableUIEnabler>();
            FlowTests.Set(enabler, "unlockContainer", unlocked);
            FlowTests.Set(enabler, "lockedContainer", new GameObject("Locked"));
            FlowTests.Set(enabler, "unlockableAsset", Asset("Harbor"));
            FlowTests.Set(enabler, "unlockIcon", new GameObject("Icon").AddComponent<Image>());
            row.SetActive(true);

            // The asset is unlocked directly rather than through the service, and the row still
            // switches to its unlocked container. This row has no toggles assigned.
            Asset("Harbor").Unlock();

            Assert.True(unlocked.activeSelf);
        }

        /// <summary>
        /// Builds an inactive area whose unlocker guards the Harbor asset with the returned
        /// blockade, then activates it.
        /// </summary>
        private static GameObject Area()
        {
            var blockade = new GameObject("Blockade");
            var area = Inactive("Area");
            var unlocker = area.AddComponent<AreaUnlocker>();
            FlowTests.Set(unlocker, "unlockable", Asset("Harbor"));
            FlowTests.Set(unlocker, "blockade", blockade);
            area.SetActive(true);
            return blockade;
        }

        private static FlowLayerStack EnterCode(string code)
        {
            // The code layer carries the button, input field, code unlocker and popup chooser. The
            // success layer's popup writes the unlocked item's name into its LocalizedText, and a
            // plain Fail layer is the other outcome.
            var codes = FlowTests.Layer("Codes", new FlowAction[0], typeof(Button), typeof(InputField), typeof(ButtonCodeUnlocker), typeof(UnlockPopups));
            FlowTests.Set(codes.GetComponent<ButtonCodeUnlocker>(), "button", codes.GetComponent<Button>());
            FlowTests.Set(codes.GetComponent<ButtonCodeUnlocker>(), "inputField", codes.GetComponent<InputField>());
            var success = FlowTests.Layer("Success", new FlowAction[0], typeof(LocalizedText), typeof(UnlockablePopUp));
            FlowTests.Set(success.GetComponent<UnlockablePopUp>(), "unlockedContentText", success.GetComponent<LocalizedText>());
            FlowTests.Set(codes.GetComponent<UnlockPopups>(), "successLayer", success);
            FlowTests.Set(codes.GetComponent<UnlockPopups>(), "failLayer", FlowTests.Layer("Fail", new FlowAction[0]));
            var stack = new GameObject("Flow").AddComponent<FlowLayerStack>();
            stack.PushLayer(codes);

            // Types the code into the top layer and clicks its button, then runs 0.1 seconds so
            // the chosen result layer is on top of the returned stack.
            stack.Peek().GetComponent<InputField>().text = code;
            stack.Peek().GetComponent<Button>().onClick.Invoke();
            EngineHost.Run(0.1f);
            return stack;
        }

        /// <summary>
        /// The car sits at the origin with a default box trigger, so the origin is inside it and x
        /// = 10 is outside. Stepping once at each spot makes the player enter and then leave the
        /// trigger.
        /// </summary>
        private static void Visit(Entity player)
        {
            player.transform.position = Vector3.zero;
            EngineHost.Step(0.02f);
            player.transform.position = new Vector3(10f, 0f, 0f);
            EngineHost.Step(0.02f);
        }

        private static UnlockableAsset Asset(string name)
        {
            return Resources.Load<UnlockableAsset>("Unlockables/" + name);
        }

        /// <summary>
        /// Components added to an inactive object do not run Awake until it is activated, so
        /// private fields can be set first.
        /// </summary>
        private static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }
    }
}

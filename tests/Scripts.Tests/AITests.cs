/*
 * Builds small scenes from bare GameObjects (soldiers, a player, walls, cover, escape points,
 * sounds and zones), advances simulated time through EngineHost, and checks what the AI perceives,
 * how suspicion rises and falls, which brain node is active and where soldiers move. Object
 * creates inactive roots so that Add and Set can attach components and write their private fields
 * by reflection before anything starts. Soldier and Player assemble full component sets and
 * activate them last. Graph and Link build brain graphs whose links point at positions in the
 * nodes array, Active reads the single active node, and Record captures event names in arrival
 * order. Most tests build the scene, run time, assert, and sometimes change the scene between
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AI;
using Sticky.Utils;
using Sticky.Utils.Nodes;
using Uncle;
using UnityEngine;
using Xunit;

namespace Scripts.Tests
{
    public class AITests : EngineTest
    {
        [Fact]
        public void SoldierNoticesArmedPlayerInItsConeNotThroughAWallAndLosesHimBehindIt()
        {
            var soldier = Soldier(Vector3.zero);
            // A 0.3-unit box on the soldier itself, 0.5 in front at the head height of 1.6, sits
            // on the line toward the player; the 0.9 to 1 reading expected after 1.2 s means the
            // soldier's own collider must not block its sight.
            Object("Arm", new Vector3(0, 1.6f, 0.5f), soldier.gameObject).AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
            var player = Player(new Vector3(0, 0, 8));
            var events = Record(soldier, typeof(NoticedDetectableEvent), typeof(LostDetectableEvent));
            var visuals = soldier.GetComponent<Visuals>();
            var detectable = player.GetComponent<Detectable>();
            // 1.2 s of unobstructed view at 8 units, inside the 20-unit range and 120-degree angle
            // set in Soldier.
            EngineHost.Run(1.2f);
            Assert.InRange(visuals.GetDetectionValue(detectable), 0.9f, 1f);

            // The 4 by 4 by 0.5 wall centred at y=1 spans heights -1 to 3, so halfway between them
            // at z=4 it covers both the eye at 1.6 and the player's chest at 1.
            Wall(new Vector3(0, 1, 4));
            EngineHost.Run(0.2f);
            Assert.Equal(0f, visuals.GetDetectionValue(detectable));

            // At z=-8 the player is straight behind the soldier, outside its view angle; the event
            // list is checked only here, so across all three phases exactly one notice and one
            // loss, in that order, may be raised.
            player.transform.position = new Vector3(0, 0, -8);
            EngineHost.Run(0.2f);
            Assert.Equal(new[] { "NoticedDetectableEvent", "LostDetectableEvent" }, events);
        }

        /// <summary>
        /// Each row gives whether the player is armed, whether a 4-unit restricted area surrounds
        /// him and his stealth, with the detection range accepted after 1.2 s at 8 units; the first
        /// row must read exactly 0.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, 0f, 0f)]
        [InlineData(false, true, false, 0.9f, 1f)]
        [InlineData(true, false, true, 0.4f, 0.5f)]
        public void SightWeighsThreatAndStealth(bool armed, bool inRestrictedArea, bool stealth, float min, float max)
        {
            var soldier = Soldier(Vector3.zero);
            var player = Player(new Vector3(0, 0, 8), armed);
            if (inRestrictedArea)
            {
                // Add writes the area's size before SetActive, so the size is in place when the
                // area starts.
                Add<RestrictedArea>(Object("Area", player.transform.position, null), "size", Vector3.one * 4).gameObject.SetActive(true);
            }
            player.GetComponent<EntityCombatController>().SetStealth(stealth);
            EngineHost.Run(1.2f);

            Assert.InRange(soldier.GetComponent<Visuals>().GetDetectionValue(player.GetComponent<Detectable>()), min, max);
        }

        [Fact]
        public void SoldierHearsSoundsInRangeWithFalloffAndRestrictedOnesOnlyInsideAnArea()
        {
            var soldier = Soldier(Vector3.zero);
            var hearing = soldier.GetComponent<Hearing>();
            var restricted = ScriptableObject.CreateInstance<AudioAsset>();
            restricted.onlyHeardInRestrictedAreas = true;
            // The area is centred 10 units to the soldier's side, so of the two restricted blasts
            // only the one at (10,0,0) lies inside its 4-unit box.
            Add<RestrictedArea>(Object("Area", new Vector3(10, 0, 0), null), "size", Vector3.one * 4).gameObject.SetActive(true);
            // One step first, so the soldier and the area are running before any sound is played.
            EngineHost.Step(0.02f);

            // Three entries are expected from the four blasts: the plain ones at distances 10 and
            // 30 and the restricted one at (10,0,0); the restricted blast at (0,0,10) is outside
            // the area and must leave none.
            AudioPlayer.Blast(ScriptableObject.CreateInstance<AudioAsset>(), new Vector3(0, 0, 10));
            AudioPlayer.Blast(ScriptableObject.CreateInstance<AudioAsset>(), new Vector3(0, 0, 30));
            AudioPlayer.Blast(restricted, new Vector3(0, 0, 10));
            AudioPlayer.Blast(restricted, new Vector3(10, 0, 0));

            // No step runs between the blasts and this read, so hearing must register during the
            // Blast calls themselves.
            var heard = hearing.HeardAudio.Select(pair => pair.Value).ToArray();
            Assert.Equal(3, heard.Length);
            // The first and third expected values both come from blasts 10 units away, which is
            // why they must be equal; the one from 30 units is expected at exactly 0.
            Assert.InRange(heard[0], 0.1f, 0.9f);
            Assert.Equal(0f, heard[1]);
            Assert.Equal(heard[0], heard[2]);
        }

        [Fact]
        public void SuspicionRisesToAggressionOnSightAndDecaysAfterASound()
        {
            var soldier = Soldier(Vector3.zero);
            var player = Player(new Vector3(0, 0, 8));
            var suspicion = soldier.GetComponent<SuspicionController>();
            // 3 s of sight at 8 units must carry suspicion all the way to aggression, with the
            // player's position as the place to check.
            EngineHost.Run(3f);
            Assert.True(suspicion.Aggressive && suspicion.CheckingLocation);
            Assert.Same(player, suspicion.EntityOfInterest);
            Assert.Equal(player.transform.position, suspicion.LastSuspicionLocation);

            // The second soldier stands 50 units away, far past the 20-unit viewing range, so only
            // the sound 5 units ahead of it can raise its suspicion.
            var other = Soldier(new Vector3(50, 0, 0));
            suspicion = other.GetComponent<SuspicionController>();
            AudioPlayer.Blast(ScriptableObject.CreateInstance<AudioAsset>(), new Vector3(50, 0, 5));
            EngineHost.Step(0.02f);
            Assert.True(suspicion.Suspicious);
            Assert.Equal(new Vector3(50, 0, 5), suspicion.LastSuspicionLocation);
            // 25 s with no further stimulus; both flags must have fallen back by then.
            EngineHost.Run(25f, 0.1f);
            Assert.False(suspicion.Suspicious || suspicion.Aggressive);
        }

        [Fact]
        public void DamageMakesTheSoldierAggressiveAtOnceOnTheOffender()
        {
            var soldier = Soldier(Vector3.zero);
            // The player stands 8 units behind, outside the view angle, so sight cannot explain
            // the aggression.
            var player = Player(new Vector3(0, 0, -8));
            EngineHost.Run(0.1f);

            // The assertions follow with no step, so the switch to aggression must happen during
            // the TakeDamage call.
            soldier.GetComponent<Damageable>().TakeDamage(new DamageInfo(player, soldier, DamageType.Projectile, 10));

            var suspicion = soldier.GetComponent<SuspicionController>();
            Assert.True(suspicion.Aggressive);
            Assert.Same(player, suspicion.EntityOfInterest);
        }

        [Fact]
        public void BrainMovesFromIdleToChasingWhenThePlayerIsSeen()
        {
            // Node 0, a plain State, is where the brain starts; the only link leads to the chase
            // node once AggressiveCondition holds.
            var soldier = Soldier(Vector3.zero, Graph(new Node[] { new State(), new MoveTowardsDetectableState() }, Link(0, 1, new AggressiveCondition())));
            var player = Player(new Vector3(0, 0, 12));
            // 0.5 s is too short for aggression, so the brain must still be in node 0.
            EngineHost.Run(0.5f);
            Assert.IsType<State>(Active(soldier));

            EngineHost.Run(3f);
            Assert.IsType<MoveTowardsDetectableState>(Active(soldier));
            // Having moved more than 2 units toward the player at z=12 shows the chase state
            // actually drives movement.
            Assert.True(soldier.transform.position.z > 2f);
        }

        [Fact]
        public void AIInfoTracksAggressiveAndInspectingEnemiesAndAnnouncesWhenAllArePassive()
        {
            var info = Object("AIInfo", Vector3.zero).AddComponent<AIInfo>();
            info.gameObject.SetActive(true);
            // An Enemy-tagged Entity with no brain or suspicion parts; the scene must still report
            // no aggressive enemy while it is present.
            Add<Entity>(Object("Crate", Vector3.zero), "tags", new[] { "Enemy" }).gameObject.SetActive(true);
            // This soldier enters CheckLocationState when SuspicionCondition with state 2 holds
            // and returns when the condition with its default state holds; the other, 50 units
            // off, enters MeleeState once any AI in the scene is inspecting.
            var soldier = Soldier(Vector3.zero, Graph(new Node[] { new State(), new CheckLocationState() }, Link(0, 1, Set(new SuspicionCondition(), "state", 2)), Link(1, 0, new SuspicionCondition())));
            var other = Soldier(new Vector3(-50, 0, 0), Graph(new Node[] { new State(), new MeleeState() }, Link(0, 1, new InspectingInSceneCondition())));
            var player = Player(new Vector3(0, 0, -8));
            var passive = 0;
            // Counts AIAllPassiveEvent raises; exactly one is expected by the end.
            GlobalEvents.Subscribe<AIAllPassiveEvent>(e => passive++);
            EngineHost.Step(0.02f);
            Assert.True(info.HasActiveAIInScene && !info.IsAggressiveEnemyInScene);

            // Each sound lands 5 units ahead of one soldier, so both start inspecting; the damage
            // below then makes the first one aggressive.
            AudioPlayer.Blast(ScriptableObject.CreateInstance<AudioAsset>(), new Vector3(0, 0, 5));
            AudioPlayer.Blast(ScriptableObject.CreateInstance<AudioAsset>(), new Vector3(-50, 0, 5));
            EngineHost.Step(0.02f);
            soldier.GetComponent<Damageable>().TakeDamage(new DamageInfo(player, soldier, DamageType.Projectile, 10));
            EngineHost.Step(0.02f);
            Assert.True(info.IsAggressiveEnemyInScene && info.IsInspectingAIInScene);
            Assert.IsType<CheckLocationState>(Active(soldier));
            Assert.IsType<MeleeState>(Active(other));

            // After 3 s the first soldier must stand exactly on the sound's spot and have finished
            // checking, while the other is still checking.
            EngineHost.Run(3f);
            Assert.Equal(new Vector3(0, 0, 5), soldier.transform.position);
            Assert.False(soldier.GetComponent<SuspicionController>().CheckingLocation || info.IsInspectingAIInScene);
            Assert.True(other.GetComponent<SuspicionController>().CheckingLocation);
            // 100 damage on top of the earlier 10; afterwards no aggressive enemy may remain and
            // the all-passive event must have fired once.
            soldier.GetComponent<Damageable>().TakeDamage(new DamageInfo(player, soldier, DamageType.Projectile, 100));
            EngineHost.Step(0.02f);
            Assert.False(info.IsAggressiveEnemyInScene);
            Assert.Equal(1, passive);
        }

        [Fact]
        public void DistancingMeasuresTrackedPairsEveryFrame()
        {
            var a = Object("A", Vector3.zero).transform;
            var b = Object("B", new Vector3(3, 0, 4)).transform;
            var c = Object("C", new Vector3(0, 0, 2)).transform;
            Distancing<Transform>.TrackDistance(a, b);
            Distancing<Transform>.TrackDistance(c, a);
            // B at (3,0,4) is a 3-4-5 triangle from the origin, so the squared distance is 9 + 16
            // = 25, available right after tracking with no step.
            Assert.Equal(25f, Distancing<Transform>.SqrDistance(a, b));

            // C was tracked as (c, a) yet counts among A's pairs, so lookups work from either end;
            // at z=6 it is 6 from A against B's 5, and after one step B must be closest and C
            // furthest, so distances are re-measured each frame.
            c.position = new Vector3(0, 0, 6);
            EngineHost.Step(0.02f);
            Assert.Same(b, Distancing<Transform>.GetClosest(a, out var distance));
            Assert.Same(c, Distancing<Transform>.GetFurthest(a, out distance));
        }

        [Fact]
        public void CarHeadingAtTheSoldierBecomesItsEndangeringCar()
        {
            var soldier = Soldier(Vector3.zero, Graph(new Node[] { new State(), new MeleeState() }, Link(0, 1, new HasEndangeringCarCondition())));
            var go = Object("Car", new Vector3(0, 0, 16));
            var car = Add<Entity>(go, "tags", new[] { "Car" });
            go.AddComponent<Detectable>();
            // The car starts 16 units ahead facing -z, straight at the soldier at the origin.
            go.transform.forward = -Vector3.forward;
            go.SetActive(true);
            // Standing still, it must not yet count as endangering.
            EngineHost.Run(0.1f);
            Assert.Null(soldier.GetComponent<CarAwarenessInfo>().EndangeringCar);

            // 40 steps of 0.2 units bring the car from z=16 to z=8, closing on the soldier.
            for (int i = 0; i < 40; i++)
            {
                go.transform.position += -Vector3.forward * 0.2f;
                EngineHost.Step(0.02f);
            }
            Assert.Same(car, soldier.GetComponent<CarAwarenessInfo>().EndangeringCar);
            Assert.IsType<MeleeState>(Active(soldier));
        }

        [Fact]
        public void SoldierTakesTheNearestFreeViableCoverStaysAndLeavesWhenFlanked()
        {
            // Minimum and maximum are both 1 s, so the stay at the cover point has one fixed
            // length.
            var duration = Set(new DurationAtCoverPointCondition(), "minDuration", 1f, "maxDuration", 1f);
            // To cover once aggressive with cover available, cover to melee once the cover-type
            // check and the 1 s duration both hold, melee to the final plain State when flanked.
            var soldier = Soldier(Vector3.zero, Graph(
                new Node[] { new State(), new CoverState(), new MeleeState(), new State() },
                Link(0, 1, new AggressiveCondition(), new CoverAvailableCondition()),
                Link(1, 2, new CoverTypeCondition(), duration),
                Link(2, 3, new FlankedCondition())));
            var player = Player(new Vector3(0, 0, 12));
            // Distances from the soldier at the origin: (1,0,2) about 2.24 but claimed by the
            // player, (0,0,-3) 3 but facing away from the player at z=12, (-2,0,4) about 4.47,
            // (-4,0,5) about 6.40, (0,0,10) 10; the (-2,0,4) point is the one expected.
            Cover(new Vector3(1, 0, 2)).ClaimCoverPoint(player);
            Cover(new Vector3(0, 0, -3), -Vector3.forward);
            Cover(new Vector3(0, 0, 10));
            var free = Cover(new Vector3(-2, 0, 4));
            Cover(new Vector3(-4, 0, 5));
            EngineHost.Run(5.5f);
            Assert.IsType<CoverState>(Active(soldier));
            Assert.Same(free, soldier.GetComponent<NearestViableCoverProvider>().TargetEntity);
            // Taking the point must mark it as no longer free.
            Assert.False(free.IsFree);
            EngineHost.Run(1.5f);
            Assert.IsType<CoverState>(Active(soldier));
            // 8 s in total; the soldier must have left cover for melee while standing exactly on
            // the cover point.
            EngineHost.Run(1f);
            Assert.IsType<MeleeState>(Active(soldier));
            Assert.Equal(free.transform.position, soldier.transform.position);

            // At x=-12 the player is level with the cover's z=4 but off to its side; node 3 is
            // also a plain State, so IsType<State> here marks the flanked transition.
            player.transform.position = new Vector3(-12, 0, 4);
            EngineHost.Step(0.02f);
            Assert.IsType<State>(Active(soldier));
            // The fresh cover point faces +z, with the raised player 5 units ahead of it and 12
            // above; it must count as viable.
            player.transform.position = new Vector3(-12, 12, 4);
            Assert.True(Cover(new Vector3(-12, 0, -1)).IsViableCoverPoint(player));
        }

        [Fact]
        public void MoveActionWalksTheSoldierToItsDestinationAndReportsArrival()
        {
            var soldier = Soldier(Vector3.zero);
            var events = Record(soldier, typeof(MoveEvent), typeof(ArrivedAtPositionEvent));
            // One step first, so the soldier is running before the move request.
            EngineHost.Step(0.02f);

            // The destination (3,0,4) is 5 units away, and TryMove must accept it.
            Assert.True(soldier.GetComponent<MoveAction>().TryMove(new Vector3(3, 0, 4), AIMovementController.MovementType.Run));
            EngineHost.Run(1f);
            // Halfway through, the animator must show motion; after 2 s in total the soldier must
            // stand exactly on the destination.
            Assert.True(soldier.GetComponent<Animator>().GetFloat("MovementAmount") > 0f);
            EngineHost.Run(1f);

            Assert.Equal(new Vector3(3, 0, 4), soldier.transform.position);
            Assert.Equal(new[] { "MoveEvent", "ArrivedAtPositionEvent" }, events);
        }

        [Fact]
        public void SpeedLimiterZoneTellsTheVehicleEnteringAndLeavingIt()
        {
            var zone = Object("Zone", Vector3.zero);
            zone.AddComponent<BoxCollider>().isTrigger = true;
            // AISpeedLimiterInternal gets the AISpeedLimiter on the same object, whose torque
            // curve is one key of 0.5 and so flat.
            Add<AISpeedLimiterInternal>(zone, "speedLimiter", Add<AISpeedLimiter>(zone, "torque", new AnimationCurve(new Keyframe(0, 0.5f))));
            zone.SetActive(true);
            var car = Object("Car", new Vector3(0, 0, -3));
            var entity = car.AddComponent<Entity>();
            car.AddComponent<EventComponent>();
            car.AddComponent<BoxCollider>();
            car.SetActive(true);
            var states = new List<bool>();
            // Records State from each AISpeedLimiterEvent the car's Entity receives: true on
            // entry, false on exit.
            entity.Events.Subscribe<AISpeedLimiterEvent>(e => states.Add(e.State));

            // Three steps of 3 units take the car from z=-3 to 0, 3 and 6; only the stop at z=0
            // overlaps the trigger at the origin, giving one entry and then one exit.
            for (int i = 0; i < 3; i++)
            {
                car.transform.position += Vector3.forward * 3;
                EngineHost.Step(0.02f);
            }
            Assert.Equal(new[] { true, false }, states);
        }

        [Fact]
        public void ShootAndStrafeInWeaponRangeClosesInAndFires()
        {
            // The state gets the all-layers mask for its line-of-sight checks.
            var soldier = Soldier(Vector3.zero, Graph(new Node[] { new State(), Set(new ShootAndStrafeInWeaponRangeState(), "lineOfSightLayerMaskAsset", this.everything) }, Link(0, 1, new AggressiveCondition())));
            // This player comes from FlowTests rather than the local Player helper, placed 19
            // units ahead.
            var player = FlowTests.Player();
            player.transform.position = new Vector3(0, 0, 19);
            var hits = Record(player, typeof(EntityDamagedEvent));
            soldier.GetComponent<Animator>().SetCurrentState("Aim", "CombatReady");
            EngineHost.Run(6f);

            Assert.IsType<ShootAndStrafeInWeaponRangeState>(Active(soldier));
            // After 6 s the soldier must be 3 to 15 units from the player, having closed in from
            // 19, and at least one hit must have been recorded.
            Assert.InRange(Vector3.Distance(soldier.transform.position, player.transform.position), 3f, 15f);
            Assert.NotEmpty(hits);
        }

        [Fact]
        public void ShootAndStrafeAroundTargetStrafesToTheSide()
        {
            // With the soldier facing +z toward the player at z=8, left is -x in Unity's
            // left-handed axes, hence the x < -2 check.
            var state = Set(new ShootAndStrafeAroundTargetState(), "direction", ShootAndStrafeAroundTargetState.StrafeDirection.Left);
            var soldier = Soldier(Vector3.zero, Graph(new Node[] { new State(), state }, Link(0, 1, new AggressiveCondition())));
            var player = Player(new Vector3(0, 0, 8));
            EngineHost.Run(1.1f);
            // One point of damage from the player forces aggression so the strafe state is
            // entered.
            soldier.GetComponent<Damageable>().TakeDamage(new DamageInfo(player, soldier, DamageType.Projectile, 1));
            EngineHost.Run(3f);

            Assert.True(soldier.transform.position.x < -2f);
        }

        /// <summary>
        /// Each row names a LinkCondition type, the player's distance, whether a wall stands
        /// halfway, whether the brain should reach MeleeState, and name/value pairs for the
        /// condition's fields.
        /// </summary>
        [Theory]
        [InlineData("AlertnessCondition", 8f, false, true, "threshold", 0.5f)]
        [InlineData("AlertnessCondition", 8f, false, false, "negate", true)]
        [InlineData("SuspicionCondition", 8f, false, true, "state", 2)]
        [InlineData("NewSuspicionLocationCondition", 8f, false, true)]
        [InlineData("NewSuspicionLocationCondition", 8f, true, false)]
        [InlineData("HasEntityOfInterestCondition", 8f, true, true)]
        [InlineData("EntityHasTagCondition", 8f, false, true, "tag", "Enemy")]
        [InlineData("EntityHasTagCondition", 8f, false, false, "tag", "Car")]
        [InlineData("RandomCondition", 8f, false, true, "chance", 1)]
        [InlineData("AIEventTriggeredCondition", 8f, false, true, "type", "Uncle.NoticedDetectableEvent")]
        [InlineData("AIEventTriggeredCondition", 8f, false, false, "type", "Uncle.FocussingOnPositionEvent")]
        [InlineData("DelayCondition", 8f, false, true, "maxDelay", 1f)]
        [InlineData("DelayCondition", 8f, false, false, "minDelay", 5f, "maxDelay", 5f)]
        [InlineData("TargetCloserThanMinWeaponRangeCondition", 2f, false, true)]
        [InlineData("TargetCloserThanMinWeaponRangeCondition", 8f, false, false)]
        [InlineData("TargetOutOfWeaponRangeCondition", 18f, false, true)]
        [InlineData("TargetOutOfWeaponRangeCondition", 8f, false, false)]
        [InlineData("TargetWithinPanicRangeCondition", 1.5f, false, true)]
        [InlineData("TargetWithinPanicRangeCondition", 8f, false, false)]
        [InlineData("WeaponReloadingCondition", 8f, false, false)]
        [InlineData("HasWeaponCondition", 8f, false, true, "weaponId", 1)]
        [InlineData("HasWeaponCondition", 8f, false, false, "weaponId", 2)]
        [InlineData("CanRaycastEntityOfInterestCondition", 8f, false, true)]
        [InlineData("CanRaycastEntityOfInterestCondition", 8f, true, false)]
        [InlineData("LostSightForDurationCondition", 8f, true, true)]
        [InlineData("LostSightForDurationCondition", 8f, false, false)]
        public void DecisionConditionMovesTheBrainOn(string name, float distance, bool wall, bool moves, params object[] fields)
        {
            // Single throws unless exactly one type in the assembly holding Entity has this simple
            // name.
            var condition = (LinkCondition)System.Activator.CreateInstance(typeof(Entity).Assembly.GetTypes().Single(t => t.Name == name));
            // Pairs are read as name at i-1 and value at i; a string starting with Uncle., e.g.
            // Uncle.NoticedDetectableEvent, becomes a SerializedType of that type, while Enemy,
            // Car or a number is written as given.
            for (int i = 1; i < fields.Length; i += 2)
            {
                var type = fields[i] is string typeName && typeName.StartsWith("Uncle.") ? new SerializedType(typeof(Entity).Assembly.GetType(typeName)) : null;
                Set(condition, fields[i - 1], type ?? fields[i]);
            }
            // Conditions with a private layerMaskAsset field get the all-layers mask; others are
            // left alone.
            if (condition.GetType().GetField("layerMaskAsset", BindingFlags.Instance | BindingFlags.NonPublic) != null)
            {
                Set(condition, "layerMaskAsset", this.everything);
            }
            var soldier = Soldier(Vector3.zero, Graph(new Node[] { new State(), new MeleeState() }, Link(0, 1, condition)));
            var player = Player(new Vector3(0, 0, distance));
            if (wall)
            {
                // Halfway, e.g. at z=4 for a player at 8.
                Wall(new Vector3(0, 1, distance / 2));
            }
            // 1.1 s of sight, then one point of damage from the player to make the soldier
            // aggressive, then 2 s for the condition to act, longer than the 1 s
            // lostSightTriggerDuration set in Soldier.
            EngineHost.Run(1.1f);
            soldier.GetComponent<Damageable>().TakeDamage(new DamageInfo(player, soldier, DamageType.Projectile, 1));
            EngineHost.Run(2f);

            // Rows with moves false require the brain to stay in node 0.
            Assert.Equal(moves ? typeof(MeleeState) : typeof(State), Active(soldier).GetType());
        }

        [Fact]
        public void IdleLookFocusAndInterestProvidersGiveTheSoldiersTargets()
        {
            var soldier = Soldier(new Vector3(2, 0, 0));
            var player = Player(new Vector3(2, 0, -8));
            var events = Record(soldier, typeof(FocussingOnPositionEvent));
            EngineHost.Step(0.02f);
            // The damage makes the player the entity of interest, and the move to (2,0,3) takes
            // the soldier off its starting spot, which the idle position provider must still
            // report as (2,0,0).
            soldier.GetComponent<Damageable>().TakeDamage(new DamageInfo(player, soldier, DamageType.Projectile, 1));
            soldier.GetComponent<MoveAction>().Move(new Vector3(2, 0, 3));
            EngineHost.Run(1.5f);

            Assert.Equal(new Vector3(2, 0, 0), soldier.GetComponent<IdlePositionProvider>().Target);
            Assert.Equal(new Vector3(2, 0, 4), soldier.GetComponent<IdleDirectionProvider>().Target);
            Assert.Equal(player.transform.position, soldier.GetComponent<EntityOfInterestProvider>().Target);
            var look = soldier.GetComponent<RandomLookDirectionProvider>();
            look.GenerateRandomForward(Vector3.forward);
            // The bounds widen 10 to 45 degrees by 0.1 each way for floating-point error.
            Assert.InRange(Vector3.Angle(Vector3.forward, look.Target.Value), 9.9f, 45.1f);

            // Focus is repeated every step for up to 300 steps, 6 s at 0.02, until a
            // FocussingOnPositionEvent is recorded.
            for (int i = 0; i < 300 && events.Count == 0; i++)
            {
                soldier.GetComponent<FocusAction>().Focus(new Vector3(10, 0, 3));
                EngineHost.Step(0.02f);
            }
            Assert.NotEmpty(events);
            // forward.x above 0.98 means facing within about 11.5 degrees of +x, toward the focus
            // point at x=10 from the soldier's x=2.
            Assert.True(soldier.transform.forward.x > 0.98f);
        }

        [Fact]
        public void RouteGivesTheNextNodeAndTheBrainFollowsItUntilTheNodeIsBehind()
        {
            // 0 to 1 on FollowRouteCondition, 1 to 2 once TargetRouteNodeBehind holds; node 2 is a
            // plain State, so IsType<State> later marks that second transition.
            var soldier = Soldier(new Vector3(0, 0, 0), Graph(new Node[] { new State(), new MeleeState(), new State() }, Link(0, 1, new FollowRouteCondition()), Link(1, 2, new TargetRouteNodeBehind())));
            var route = Object("Route", Vector3.zero);
            // Route nodes at z=1, 5 and 9, children of the still inactive route root.
            foreach (var z in new[] { 1f, 5f, 9f })
            {
                Object("Node", new Vector3(0, 0, z), route);
            }
            // The Route is registered on the soldier's Characteristics before the route object is
            // activated.
            soldier.GetComponent<Characteristics>().AddObject("Route", route.AddComponent<Route>());
            route.SetActive(true);

            // From the origin the expected target is the z=5 node, not the nearer one at z=1.
            Assert.Equal(new Vector3(0, 0, 5), soldier.GetComponent<RouteNodePositionProvider>().Target);
            Assert.Same(route.GetComponent<Route>(), soldier.GetComponent<Characteristics>().GetObject<Route>("Route"));
            EngineHost.Run(0.1f);
            Assert.IsType<MeleeState>(Active(soldier));
            // Facing -z puts the z=5 target behind the soldier.
            soldier.transform.forward = -Vector3.forward;
            EngineHost.Step(0.02f);
            Assert.IsType<State>(Active(soldier));
        }

        [Fact]
        public void EscapePointProviderPicksThePointAwayFromThePlayer()
        {
            var toward = EscapePoint(new Vector3(0, 0, 10));
            var away = EscapePoint(new Vector3(3, 0, -10));
            EscapePoint(new Vector3(10, 0, 0));
            var provider = Get<EscapePointProvider>();

            // With (0,0,5) first and the origin second, the point at z=-10 is expected; with
            // (0,0,-5) first, the one at z=10; the side point at x=10 is expected in neither case.
            Assert.Equal(away.Position, provider.GetBestEscapePoint(new Vector3(0, 0, 5), Vector3.zero));
            Assert.Equal(toward.Position, provider.GetBestEscapePoint(new Vector3(0, 0, -5), Vector3.zero));
        }

        [Fact]
        public void AIDebugShowsSuspicionBarsAndTheActiveStateOnceEnabled()
        {
            // Built inactive so the debug children can be attached before the soldier's components
            // start.
            var soldier = Soldier(Vector3.zero, Graph(new Node[] { new State(), new MoveTowardsDetectableState() }, Link(0, 1, new AggressiveCondition())), false);
            var debug = Object("Debug", Vector3.up * 2, soldier.gameObject);
            var bars = Object("Bars", Vector3.up * 2, debug);
            var suspicion = Object("Suspicion", Vector3.up * 2, bars).AddComponent<SpriteRenderer>();
            var label = Object("Label", Vector3.up * 2, debug).AddComponent<UnityEngine.UI.Text>();
            var aiDebug = Add<AIDebug>(debug, "suspicionFiller", suspicion, "alertnessFiller", Object("Alertness", Vector3.up * 2, bars).AddComponent<SpriteRenderer>(), "stateLabel", label);
            var starter = Object("Starter", Vector3.zero);
            starter.AddComponent<Sticky.Utils.InputEventSystem.InputEventSystem>();
            // AutoEnableAIDebug is set to show suspicion and state and given a LockCursor on the
            // same object; the starter stays inactive for now.
            Add<AutoEnableAIDebug>(starter, "showSuspicion", true, "showState", true, "lockCursor", starter.AddComponent<Sticky.Utils.InputEventSystem.LockCursor>());
            var player = Player(new Vector3(0, 0, 8));
            soldier.gameObject.SetActive(true);
            // With the starter still inactive, the debug object must stay hidden even though the
            // soldier is running.
            Assert.False(debug.activeSelf);

            starter.SetActive(true);
            EngineHost.Run(3f);
            Assert.True(debug.activeSelf);
            // The bar's y scale must equal the controller's Suspicion, and the label must show the
            // active state's name without its State suffix, in red.
            Assert.Equal(soldier.GetComponent<SuspicionController>().Suspicion, suspicion.transform.localScale.y);
            Assert.Equal("MoveTowardsDetectable", label.text);
            Assert.Equal(Color.red, label.color);
        }

        private static EscapePoint EscapePoint(Vector3 position)
        {
            var go = Object("Escape", position);
            var point = go.AddComponent<EscapePoint>();
            go.SetActive(true);
            return point;
        }

        /// <summary>
        /// Faces +z unless another forward is given, and is active on return.
        /// </summary>
        private static CoverPoint Cover(Vector3 position, Vector3? forward = null)
        {
            var go = Object("Cover", position);
            go.transform.forward = forward ?? Vector3.forward;
            var cover = go.AddComponent<CoverPoint>();
            go.SetActive(true);
            return cover;
        }

        /// <summary>
        /// Single throws unless exactly one node is active, so every test using this expects one
        /// active node at a time.
        /// </summary>
        private static Node Active(Entity soldier)
        {
            return soldier.GetComponent<Brain>().ActiveNodes.Single();
        }

        /// <summary>
        /// from and to are positions in the nodes array passed to Graph; a link carries all its
        /// conditions together.
        /// </summary>
        private static NodeLink Link(int from, int to, params LinkCondition[] conditions)
        {
            return new NodeLink { from = from, to = to, conditions = conditions.ToList() };
        }

        private static NodeGraph Graph(Node[] nodes, params NodeLink[] links)
        {
            var graph = ScriptableObject.CreateInstance<NodeGraph>();
            graph.nodes.AddRange(nodes);
            graph.links.AddRange(links);
            return graph;
        }

        /// <summary>
        /// 4 wide, 4 high and 0.5 deep, so it blocks along z.
        /// </summary>
        private static void Wall(Vector3 position)
        {
            var wall = Object("Wall", position);
            wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.5f);
            wall.SetActive(true);
        }

        /// <summary>
        /// -1 sets every bit of the LayerMask, so this mask covers all layers; Soldier and the
        /// condition tests share it.
        /// </summary>
        private readonly LayerMaskAsset everything = Mask(-1);

        private static LayerMaskAsset Mask(int value)
        {
            return Set(ScriptableObject.CreateInstance<LayerMaskAsset>(), "layerMask", (LayerMask)value);
        }

        /// <summary>
        /// Matches exact runtime types only, so subclasses of a listed event are not recorded;
        /// names are added in arrival order, which the tests compare against.
        /// </summary>
        private static List<string> Record(Entity entity, params System.Type[] types)
        {
            var names = new List<string>();
            entity.Events.SubscribeToAll(e => { if (types.Contains(e.GetType())) names.Add(e.GetType().Name); });
            return names;
        }

        private static T Set<T>(T target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                var type = target.GetType();
                FieldInfo field;
                // Each name is looked up on the runtime type and then up its base types, so
                // private fields declared in a base class are found; a name no type in the chain
                // declares makes BaseType reach null and the next GetField call throw.
                while ((field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) == null)
                {
                    type = type.BaseType;
                }
                // Enum fields go through Enum.ToObject so that test data can pass a plain int,
                // such as state 2.
                field.SetValue(target, field.FieldType.IsEnum ? System.Enum.ToObject(field.FieldType, fields[i + 1]) : fields[i + 1]);
            }
            return target;
        }

        private static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            return Set(go.AddComponent<T>(), fields);
        }

        /// <summary>
        /// Roots start inactive so helpers can add and configure components before the caller
        /// activates them; children stay active and follow their parent. The position is in world
        /// space and set after parenting.
        /// </summary>
        private static GameObject Object(string name, Vector3 position, GameObject parent = null)
        {
            var go = new GameObject(name);
            if (parent == null)
            {
                go.SetActive(false);
            }
            go.transform.SetParent(parent == null ? null : parent.transform);
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// A Firearm with id 1 one unit above its owner; the HasWeaponCondition rows expect
        /// weaponId 1 to match and 2 not to.
        /// </summary>
        private static Weapon Pistol(GameObject owner)
        {
            return Add<Firearm>(Object("Pistol", owner.transform.position + Vector3.up, owner), "id", 1);
        }

        /// <summary>
        /// Tagged Player, with a capsule raised 1 unit, a chest point 1 up as its detectable
        /// sub-point, a pistol unless armed is false, and health and damage handling.
        /// </summary>
        private Entity Player(Vector3 position, bool armed = true)
        {
            var go = Object("Player", position);
            var entity = Add<Entity>(go, "tags", new[] { "Player" });
            go.AddComponent<Animator>();
            go.AddComponent<CapsuleCollider>().center = Vector3.up;
            Add<Detectable>(go, "subDetectables", new List<Transform> { Object("Chest", position + Vector3.up, go).transform });
            Add<EntityCombatController>(go, "startingWeapon", armed ? Pistol(go) : null);
            go.AddComponent<Health>();
            Add<Damageable>(go, "owner", entity);
            go.SetActive(true);
            return entity;
        }

        /// <summary>
        /// Tagged Enemy, with the eye 1.6 up, a 120-degree view over 20 units, Player tags as
        /// hostile and Enemy tags as friendly, the id 1 pistol, and the given graph as its brain.
        /// </summary>
        private Entity Soldier(Vector3 position, NodeGraph graph = null, bool active = true)
        {
            var go = Object("Soldier", position);
            var entity = Add<Entity>(go, "tags", new[] { "Enemy" });
            var agent = go.AddComponent<NavMeshAgent>();
            agent.enabled = false;
            go.AddComponent<Animator>();
            go.AddComponent<CapsuleCollider>().center = Vector3.up;
            var head = Object("Head", position + Vector3.up * 1.6f, go).transform;
            var characteristics = go.AddComponent<Characteristics>();
            characteristics.AddFloat("viewingAngle", 120);
            characteristics.AddFloat("viewingRange", 20);
            characteristics.AddVector2("lostSightTriggerDuration", new Vector2(1, 1));
            Add<Visuals>(go, "eyePosition", head, "eyeDirection", head, "characteristics", characteristics);
            Add<LineOfSightDetection>(go, "visionCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.5f)), "layerMaskAsset", this.everything);
            go.AddComponent<FormsThreatDetection>();
            Add<StealthDetection>(go, "minStealthCurve", new AnimationCurve(new Keyframe(0, 0.5f)), "maxStealthCurve", new AnimationCurve(new Keyframe(0, 0.1f)));
            go.AddComponent<ShadowDetection>();
            Add<Hearing>(go, "hearingCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)));
            go.AddComponent<InRestrictedAreaDetection>();
            Add<SuspicionController>(go, "hostileTags", new[] { "Player" }, "friendlyTags", new[] { "Enemy" });
            Add<AIMovementController>(go, "navMeshAgent", agent, "floorLayers", Mask(0));
            go.AddComponent<MoveAction>();
            go.AddComponent<FocusAction>();
            go.AddComponent<CoverInfo>();
            go.AddComponent<CarAwarenessInfo>();
            go.AddComponent<IdleInfo>();
            go.AddComponent<IdlePositionProvider>();
            go.AddComponent<IdleDirectionProvider>();
            go.AddComponent<RandomLookDirectionProvider>();
            go.AddComponent<EntityOfInterestProvider>();
            go.AddComponent<RoutePlanner>();
            go.AddComponent<RouteNodePositionProvider>();
            go.AddComponent<NearestViableCoverProvider>();
            go.AddComponent<RandomPositionInWeaponRangeProvider>();
            Add<EntityCombatController>(go, "startingWeapon", Pistol(go));
            go.AddComponent<Health>();
            Add<Damageable>(go, "owner", entity);
            Add<Brain>(go, "nodes", graph);
            go.AddComponent<AIInitializer>();
            // Activating last means every field above is set before the soldier's components
            // start; passing false leaves that to the caller.
            go.SetActive(active);
            return entity;
        }
    }
}

/*
 * Builds a small scene by hand and plays the engine's part in it. Main creates a player and an AI
 * soldier. The soldier's brain graph has three states, and the code subscribes to the game's
 * events before it steps the scene. Player and Soldier assemble inactive root objects through
 * Object, Add and Set. Set writes inspector fields by name. Each object is activated only after
 * its fields are filled. Graph and Link build the node graph, and each link names its nodes by
 * their index in the node array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AI;
using Sticky.Utils;
using Sticky.Utils.Nodes;
using Uncle;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does the engine's part for a small scene: an armed player stands in front of an AI soldier whose brain goes
    /// from idle to chasing to shooting, and back to idle once the player is down. It steps a few seconds of frames and prints what the game logs.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Casting -1 to LayerMask sets all 32 bits, so this sight mask takes in every layer.
            var everything = Set(ScriptableObject.CreateInstance<LayerMaskAsset>(), "layerMask", (LayerMask)(-1));
            // The player stands 19 units ahead of the soldier at the origin, which is inside the
            // soldier's viewing range of 20.
            var player = Player(new Vector3(0, 0, 19));
            // Node indices are 0 for idle, 1 for moving towards the target and 2 for shooting. The
            // links run 0→1 once the soldier is aggressive, 1→2 once the target is not out of
            // weapon range, and 2→0 once it is no longer aggressive.
            var soldier = Soldier(Vector3.zero, everything, Graph(
                new Node[] { new State(), new MoveTowardsDetectableState(), new ShootAtState() },
                Link(0, 1, new AggressiveCondition()),
                Link(1, 2, Set(new TargetOutOfWeaponRangeCondition(), "negate", true)),
                Link(2, 0, Set(new AggressiveCondition(), "negate", true))));
            soldier.GetComponent<Animator>().SetCurrentState("Aim", "CombatReady");
            // Subscribing before the first step makes sure that hits, opening fire and deaths from
            // the first frame reach the log.
            player.Events.Subscribe<EntityDamagedEvent>(e => Debug.Log("Player hit by " + e.Info.Offender.name + " for " + e.Info.Amount));
            GlobalEvents.Subscribe<AIStartUseWeapon>(e => Debug.Log(e.Aggressor.name + " opens fire on " + e.Target.name));
            GlobalEvents.Subscribe<EntityDiedEvent>(e => Debug.Log(e.Info.Victim.name + " died"));

            var suspicion = soldier.GetComponent<SuspicionController>();
            var brain = soldier.GetComponent<Brain>();
            // Each pass steps one second of the scene and then prints the soldier's suspicion,
            // brain state and distance to the player.
            for (int second = 1; second <= 8; second++)
            {
                EngineHost.Run(1f);
                // Single throws unless exactly one brain node is active, so this line assumes the
                // brain is always in exactly one state.
                Console.WriteLine("t={0}s suspicion={1:0.00} alertness={2:0.00} aggressive={3} state={4} distance={5:0.0}m",
                    second, suspicion.Suspicion, suspicion.Alertness, suspicion.Aggressive, brain.ActiveNodes.Single().DisplayName(),
                    Vector3.Distance(soldier.transform.position, player.transform.position));
            }
        }

        /// <summary>
        /// The root starts inactive, and its components receive their fields through Add before
        /// SetActive(true) at the end wakes them.
        /// </summary>
        private static Entity Player(Vector3 position)
        {
            var go = Object("Player", position, null);
            var entity = Add<Entity>(go, "tags", new[] { "Player" });
            go.AddComponent<Animator>();
            go.AddComponent<CapsuleCollider>().center = Vector3.up;
            // The Chest child sits one unit above the player's feet and is handed to Detectable as
            // a sub-point.
            Add<Detectable>(go, "subDetectables", new List<Transform> { Object("Chest", position + Vector3.up, go).transform });
            Add<EntityCombatController>(go, "startingWeapon", Pistol(go));
            go.AddComponent<Health>();
            Add<Damageable>(go, "owner", entity);
            go.SetActive(true);
            return entity;
        }

        /// <summary>
        /// Built the same way as Player: an inactive root, configured components, and activation
        /// last.
        /// </summary>
        private static Entity Soldier(Vector3 position, LayerMaskAsset sight, NodeGraph graph)
        {
            var go = Object("Soldier", position, null);
            var entity = Add<Entity>(go, "tags", new[] { "Enemy" });
            var agent = go.AddComponent<NavMeshAgent>();
            // The agent stays disabled here and reaches AIMovementController through its
            // navMeshAgent field below.
            agent.enabled = false;
            go.AddComponent<Animator>();
            go.AddComponent<CapsuleCollider>().center = Vector3.up;
            // The head sits 1.6 units up and serves both as the eye position and as the eye
            // direction.
            var head = Object("Head", position + Vector3.up * 1.6f, go).transform;
            var characteristics = go.AddComponent<Characteristics>();
            characteristics.AddFloat("viewingAngle", 120);
            characteristics.AddFloat("viewingRange", 20);
            Add<Visuals>(go, "eyePosition", head, "eyeDirection", head, "characteristics", characteristics);
            // The vision curve falls from 1 to 0.5 across its 0 to 1 range, and the hearing curve
            // below falls from 1 to 0.
            Add<LineOfSightDetection>(go, "visionCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.5f)), "layerMaskAsset", sight);
            go.AddComponent<FormsThreatDetection>();
            Add<Hearing>(go, "hearingCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)));
            Add<SuspicionController>(go, "hostileTags", new[] { "Player" }, "friendlyTags", new[] { "Enemy" });
            // floorLayers gets its own new LayerMaskAsset rather than the shared sight mask.
            Add<AIMovementController>(go, "navMeshAgent", agent, "stoppingDistance", 5f, "floorLayers", ScriptableObject.CreateInstance<LayerMaskAsset>());
            go.AddComponent<MoveAction>();
            Add<EntityCombatController>(go, "startingWeapon", Pistol(go));
            go.AddComponent<Health>();
            Add<Damageable>(go, "owner", entity);
            Add<Brain>(go, "nodes", graph);
            go.AddComponent<AIInitializer>();
            go.SetActive(true);
            return entity;
        }

        private static Weapon Pistol(GameObject owner)
        {
            // The pistol is a child one unit above its owner, so the player and the soldier each
            // get their own Firearm with id 1.
            return Add<Firearm>(Object("Pistol", owner.transform.position + Vector3.up, owner), "id", 1);
        }

        private static NodeLink Link(int from, int to, params LinkCondition[] conditions)
        {
            // from and to are indices into the graph's node list, in the order that Graph adds
            // them.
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
        /// Only roots are made inactive. Children stay inactive in the hierarchy through their
        /// parent until the root is activated. The position is set after parenting, so it is a
        /// world position.
        /// </summary>
        private static GameObject Object(string name, Vector3 position, GameObject parent)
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
        /// fields alternates between a field name and its value, as in "id", 1.
        /// </summary>
        private static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            return Set(go.AddComponent<T>(), fields);
        }

        // The engine's serializer: sets the inspector fields by name, private ones too.
        private static T Set<T>(T target, params object[] fields)
        {
            // i steps by two, because fields[i] holds a name and fields[i + 1] holds its value.
            for (int i = 0; i < fields.Length; i += 2)
            {
                var type = target.GetType();
                FieldInfo field;
                // GetField does not return private fields declared in base classes, so the lookup
                // climbs BaseType until a class declares the name.
                while ((field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) == null)
                {
                    type = type.BaseType;
                }
                // The value must be assignable to the field's type; for example, "negate" takes
                // the bool true.
                field.SetValue(target, fields[i + 1]);
            }
            return target;
        }
    }
}

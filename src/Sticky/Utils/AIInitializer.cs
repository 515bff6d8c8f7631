/*
 * Brings an AI entity up the first time it is enabled, using a coroutine. The coroutine waits
 * until the child NodesMachine has built its nodes instance and injects the entity into it. It
 * then turns on the child NavMeshAgent and broadcasts the entity's event dispatcher, followed by
 * an initialize message, down the hierarchy.
 */
using System.Collections;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Initializes the several components of the AI including its starting systems.
    /// </summary>
    [RequireComponent(typeof(Entity))]
    public class AIInitializer : MonoBehaviour
    {
        private bool initialized;

        protected void OnEnable()
        {
            // The flag is set only when the coroutine reaches its end, so enables that happen
            // before that start the sequence again.
            if (!this.initialized)
            {
                StartCoroutine("DoStartNodesMachine");
            }
        }

        private void EnableAgent()
        {
            var agent = GetComponentInChildren<NavMeshAgent>();
            // The agent is expected to start disabled; the error is logged, but the agent is still
            // enabled below.
            if (agent.enabled)
            {
                Debug.LogError("NavMeshAgent started as enabled.", this);
            }

            agent.enabled = true;
        }

        IEnumerator DoStartNodesMachine()
        {
            Entity entity = GetComponent<Entity>();
            var nodesMachine = GetComponentInChildren<Nodes.NodesMachine>();
            if (nodesMachine)
            {
                // Inject needs the built instance, so the coroutine polls once per frame until it
                // exists.
                while (nodesMachine.nodesInstance == null)
                {
                    yield return null;
                }

                nodesMachine.Inject("entity", entity);
            }

            this.EnableAgent();

            // The dispatcher goes out before InitializeEntity so receivers already hold it while
            // initializing; DontRequireReceiver skips objects without a handler.
            gameObject.BroadcastMessage("SetEventDispatcher", entity.Events, SendMessageOptions.DontRequireReceiver);
            gameObject.BroadcastMessage("InitializeEntity", SendMessageOptions.DontRequireReceiver);

            this.initialized = true;
        }
    }
}

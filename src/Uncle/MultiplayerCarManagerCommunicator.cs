/*
 * Network endpoint for the car manager, attached to the scene object the authoritative client
 * spawns. On Awake it finds the manager through the service locator and registers itself, so the
 * manager must be obtainable before this object appears. Outgoing calls become RPCs to the other
 * clients, and incoming RPCs are re-raised as events that the manager listens to. Damage types
 * travel as bytes and are cast back on receipt.
 */
using Sticky.Utils.Services;
using System;
using UnityEngine;

namespace Uncle
{
    [RequireComponent(typeof(PhotonView))]
    public class MultiplayerCarManagerCommunicator : MonoBehaviour
    {
        /// <summary>
        /// Both events start with empty handlers, so raising them never fails for lack of
        /// subscribers.
        /// </summary>
        public event Action<string, DamageType, float> ReceivedDamageStaticCar = (a,b,c) => { };
        public event Action<string, DamageType> ReceivedDestroyStaticCar = (a, b) => { };

        private PhotonView view;

        protected void Awake()
        {
            this.view = GetComponent<PhotonView>();

            var serviceLocator = ServiceLocator.Instance;
            var carService = serviceLocator.Get<MultiplayerCarManager>();
            carService.RegisterNetworkCommunicator(this);
        }

        public void SendDamageStaticCar(string id, DamageType damageType, float amount)
        {
            // The damage type is sent as a byte, so it must fit in one byte. Targeting only the
            // other clients keeps the sender from applying its own damage twice.
            view.RPC("ReceiveDamageStaticCar", PhotonTargets.Others, id, (byte)damageType, amount);
        }

        public void SendDestroyStaticCar(string id, DamageType damageType)
        {
            view.RPC("ReceiveDestroyStaticCar", PhotonTargets.Others, id, (byte)damageType);
        }

        /// <summary>
        /// The RPC is looked up by the method name string used in the send calls, so renaming
        /// either side breaks delivery.
        /// </summary>
        [RPC]
        private void ReceiveDamageStaticCar(string id, byte damageType, float amount)
        {
            ReceivedDamageStaticCar(id, (DamageType)damageType, amount);
        }

        [RPC]
        private void ReceiveDestroyStaticCar(string id, byte damageType)
        {
            ReceivedDestroyStaticCar(id, (DamageType)damageType);
        }
    }
}

/*
 * Keeps a blockade object active until an unlockable asset reports it is unlocked, and forces it
 * back on while the game is in multiplayer mode. Awake hides it at once if the asset is already
 * unlocked, or otherwise listens for the asset's unlock event. OnEnable and OnDisable track
 * game-mode switches, and OnDestroy drops any unlock subscription still pending.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class AreaUnlocker : MonoBehaviour
    {
        [SerializeField]
        UnlockableAsset unlockable;

        [SerializeField]
        GameObject blockade;

        private GameService gameService;

        protected void Awake()
        {
            gameService = ServiceLocator.Instance.Get<GameService>();
            if (unlockable.CheckIfUnlocked())
            {
                blockade.SetActive(false);
            }
            else
            {
                // While still locked, the blockade is hidden later, when the asset raises
                // UnlockEvent.
                unlockable.UnlockEvent += OnUnlockEvent;
            }
        }

        protected void OnEnable()
        {
            gameService = ServiceLocator.Instance.Get<GameService>();
            gameService.GameModeSwitchedEvent += SwitchGameState;
        }

        protected void OnDisable()
        {
            gameService.GameModeSwitchedEvent -= SwitchGameState;
        }

        protected void OnDestroy()
        {
            unlockable.UnlockEvent -= OnUnlockEvent;
        }

        /// <summary>
        /// Modes other than these two leave the blockade as it is.
        /// </summary>
        void SwitchGameState(GameService.Mode mode)
        {
            if (mode == GameService.Mode.MultiPlayer)
            {
                LockGates();
            }
            else if (mode == GameService.Mode.SinglePlayer)
            {
                OpenGatesIfUnlocked();
            }
        }

        void LockGates()
        {
            if (blockade != null)
            {
                blockade.SetActive(true);
            }
        }

        void OpenGatesIfUnlocked()
        {
            if (unlockable.CheckIfUnlocked())
            {
                blockade.SetActive(false);
            }
            else
            {
                // The handler is removed before it is added, so repeated single-player switches
                // never register it twice.
                unlockable.UnlockEvent -= OnUnlockEvent;
                unlockable.UnlockEvent += OnUnlockEvent;
            }
        }

        private void OnUnlockEvent(IUnlockable unlockable)
        {
            // The parameter hides the field, hence this.unlockable. Unsubscribing here makes the
            // handler fire at most once per subscription.
            this.unlockable.UnlockEvent -= OnUnlockEvent;
            if (blockade != null)
            {
                blockade.SetActive(false);
            }
        }
    }
}

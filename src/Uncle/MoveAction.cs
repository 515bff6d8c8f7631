/*
 * Sends movement orders to the entity's AIMovementController and raises a MoveEvent for each one.
 * The current order is kept until an ArrivedAtPositionEvent clears it. This component listens for
 * arrival only while enabled. When re-enabled, it reissues an order that did not arrive, including
 * one whose arrival happened while it was disabled.
 */
using UnityEngine;

namespace Uncle
{
    public class MoveAction : AIAction
    {
        /// <summary>
        /// Immutable record of one order, kept so it can be reissued on re-enable.
        /// </summary>
        public class MovementCommand
        {
            public readonly Vector3 Position;
            public readonly AIMovementController.MovementType MovementType;

            public MovementCommand(Vector3 position, AIMovementController.MovementType movementType)
            {
                this.Position = position;
                this.MovementType = movementType;
            }
        }

        protected AIMovementController movementController;

        private MovementCommand currentMovementCommand;

        public virtual void Move(Vector3 position, AIMovementController.MovementType movementType = AIMovementController.MovementType.Walk)
        {
            this.currentMovementCommand = new MovementCommand(position, movementType);
            this.movementController.MoveTo(position, movementType);
            // The event carries the start position and the target.
            this.entity.Events.Invoke(new MoveEvent(this.movementController.transform.position, position));
        }

        public void StopMove()
        {
            this.movementController.Stop();
            this.currentMovementCommand = null;
        }

        public bool TryMove(Vector3 position, AIMovementController.MovementType movementType = AIMovementController.MovementType.Walk)
        {
            // Refuses targets with no complete path, so a partial or invalid path returns false
            // without moving.
            if (!CanMove(position))
            {
                return false;
            }

            Move(position, movementType);

            return true;
        }

        public bool CanMove(Vector3 position)
        {
            NavMeshPath path = new NavMeshPath();
            // The returned flag is ignored; only the path status decides.
            movementController.CalculatePath(position, path);

            return path.status == NavMeshPathStatus.PathComplete;
        }

        protected override void Awake()
        {
            base.Awake();

            // Runs before OnEnable, so the controller is set before any order is reissued.
            this.movementController = this.entity.GetComponentInChildren<AIMovementController>();
        }

        protected void OnEnable()
        {
            // The subscription needs entity, which Awake has already set.
            entity.Events.Subscribe<ArrivedAtPositionEvent>(OnArrivedAtPositionEvent);

            // An order still unfinished when disabled is sent again here.
            if (this.currentMovementCommand != null)
                this.Move(this.currentMovementCommand.Position, this.currentMovementCommand.MovementType);
        }

        protected void OnDisable()
        {
            entity.Events.Unsubscribe<ArrivedAtPositionEvent>(OnArrivedAtPositionEvent);
        }

        private void OnArrivedAtPositionEvent(ArrivedAtPositionEvent e)
        {
            // Cleared so a later re-enable does not resend an order that already arrived.
            this.currentMovementCommand = null;
        }
    }
}

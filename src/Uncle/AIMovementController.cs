/*
 * Steers an AI body through a NavMeshAgent while the animator moves it with root motion. Update
 * clamps the agent's desired velocity to the current speed, turns it into local space for the
 * animator parameters and rotates the body toward the path. OnAnimatorMove feeds the animated
 * motion back into the agent's velocity. MoveTo picks walk or run speed and sets the destination.
 * Once the agent reaches its stopping distance, Update stops it and raises ArrivedAtPositionEvent.
 * Every frame the body is snapped onto the floor layers.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
    public class AIMovementController : EntityMovementController
    {
        [SerializeField]
        protected NavMeshAgent navMeshAgent;

        [SerializeField]
        protected float walkSpeed = 0.3f;

        [SerializeField]
        protected float runSpeed = 0.78f;

        [SerializeField]
        protected float stoppingDistance;

        [SerializeField]
        protected LayerMaskAsset floorLayers;

        /// <summary>
        /// Reported as canBePushed; ApplyDisplacement shifts the position directly by the given
        /// force.
        /// </summary>
        protected bool allowDisplacement;

        protected float flockingRange = 1;

        public bool LookAtTargetLocation { get; set; }

        public float MovementSpeed
        {
            get;
            private set;
        }

        public bool Navigating
        {
            get;
            private set;
        }

        public float StoppingDistance
        {
            get
            {
                return stoppingDistance;
            }

            set
            {
                stoppingDistance = value;
            }
        }

        public override float influenceRange
        {
            get { return flockingRange; }
        }

        public override bool canBePushed
        {
            get { return this.allowDisplacement; }
        }

        protected void Awake()
        {
            base.Awake();

            // Rotation comes from the animator root rotation and the turn in Update, not from the
            // agent.
            this.navMeshAgent.updateRotation = false;
            // Copied once; the StoppingDistance setter later changes only the field, not the
            // agent's value.
            this.navMeshAgent.stoppingDistance = this.stoppingDistance;
            this.MovementSpeed = walkSpeed;

            LookAtTargetLocation = true;
        }

        protected void Update()
        {
            if (this.navMeshAgent.enabled)
            {
                bool agentDone = this.AgentDone();
                // The magnitude is clamped to the speed, so a desired 2 m/s at walk speed 0.3
                // becomes 0.3, then is rotated into the body's local frame.
                var desiredVelocity = Quaternion.Inverse(transform.rotation) * Vector3.ClampMagnitude(this.navMeshAgent.desiredVelocity, MovementSpeed);

                // Heading is measured from local forward: a local velocity of (0.3, 0, 0) gives 90
                // degrees, to the right.
                var angle = this.Navigating ? Mathf.Atan2(desiredVelocity.x, desiredVelocity.z) * Mathf.Rad2Deg : 0;
                var movementAmount = this.Navigating ? desiredVelocity.magnitude : 0;

                animator.SetFloat("MovementHorizontal", desiredVelocity.x, 0.1f, Time.deltaTime);
                animator.SetFloat("MovementVertical", desiredVelocity.z, 0.1f, Time.deltaTime);
                animator.SetFloat("MovementAmount", movementAmount, 0.03f, Time.deltaTime);

                // Navigating goes false right after stopping, so the arrival event fires once per
                // MoveTo.
                if (agentDone && this.Navigating)
                {
                    this.navMeshAgent.Stop();
                    this.Navigating = false;

                    Owner.Events.Invoke(new ArrivedAtPositionEvent(this.Owner.transform.position));
                }

                if (Navigating && LookAtTargetLocation)
                {
                    var speed = 10.0f;
                    // Lerp turns a fraction of the remaining angle each frame: at 0.02 s that is
                    // 20%, so 90 degrees becomes an 18-degree turn.
                    var angleThisFrame = Mathf.Lerp(0.0f, angle, speed * Time.deltaTime);
                    transform.Rotate(0.0f, angleThisFrame, 0.0f, Space.Self);
                }
            }

            // Runs even while the agent is disabled.
            SnapToFloor();
        }

        public override void ApplyDisplacement(Vector3 force)
        {
            this.transform.position += force;
        }

        private void SnapToFloor()
        {
            RaycastHit hit;
            // The ray starts 0.3 above the body so a floor at or slightly above the feet is still
            // hit; with no hit the position is kept.
            if (Physics.Raycast(this.transform.position + (Vector3.up * 0.3f), Vector3.down, out hit, Mathf.Infinity, this.floorLayers.LayerMask.value))
            {
                transform.position = hit.point;
            }
        }

        protected void OnAnimatorMove()
        {
            // Guards the division below when time is paused.
            if (Time.deltaTime > 0.0f)
            {
                // Animated displacement over frame time gives speed: 0.006 m in 0.02 s is 0.3 m/s.
                this.navMeshAgent.velocity = animator.deltaPosition / Time.deltaTime;

                this.transform.rotation = animator.rootRotation;
            }
        }

        /// <summary>
        /// Changes only take effect on the next MoveTo, since MovementSpeed is chosen there.
        /// </summary>
        public void SetMovementSpeeds(float walk, float run)
        {
            this.walkSpeed = walk;
            this.runSpeed = run;
        }

        public bool CalculatePath(Vector3 position, NavMeshPath path)
        {
            return this.navMeshAgent.CalculatePath(position, path);
        }

        public void MoveTo(Vector3 position, MovementType movementType = MovementType.Walk)
        {
            // Sets the clamp Update applies to the desired velocity.
            this.MovementSpeed = movementType == MovementType.Walk ? this.walkSpeed : this.runSpeed;

            this.navMeshAgent.Stop();
            // Marks navigation so Update will rotate toward the path and report arrival.
            this.Navigating = true;
            this.navMeshAgent.destination = position;
        }

        public void Stop()
        {
            this.navMeshAgent.Stop();
        }

        private bool AgentDone()
        {
            // While a path is still being computed, remainingDistance does not describe the new
            // path, so arrival is not judged yet.
            return !this.navMeshAgent.pathPending && (this.AgentStopping());
        }

        private bool AgentStopping()
        {
            return this.navMeshAgent.remainingDistance <= this.navMeshAgent.stoppingDistance;
        }

        /// <summary>
        /// Chooses between walkSpeed and runSpeed in MoveTo.
        /// </summary>
        public enum MovementType
        {
            Walk, Run
        }
    }
}

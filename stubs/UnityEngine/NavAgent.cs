// Stand-in for the Unity engine: a NavMeshAgent that walks straight to its destination at its speed (pre-5.5 namespace).
using System;

namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete,
		PathPartial,
		PathInvalid
	}

	public sealed class NavMeshPath
	{
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	public sealed class NavMeshAgent : Behaviour
	{
		private float m_Speed = 3.5f;
		private float m_StoppingDistance;
		private bool m_UpdateRotation = true;
		[NonSerialized] private bool steering;
		[NonSerialized] private bool hasPath;
		[NonSerialized] private Vector3 target;
		[NonSerialized] private Vector3 recordedVelocity;

		public float speed
		{
			get { return this.m_Speed; }
			set { this.m_Speed = value; }
		}

		public float stoppingDistance
		{
			get { return this.m_StoppingDistance; }
			set { this.m_StoppingDistance = value; }
		}

		public bool updateRotation
		{
			get { return this.m_UpdateRotation; }
			set { this.m_UpdateRotation = value; }
		}

		public Vector3 destination
		{
			get { return this.hasPath ? this.target : this.transform.position; }
			set
			{
				this.target = value;
				this.hasPath = true;
				this.steering = true;
			}
		}

		public Vector3 velocity
		{
			get { return this.recordedVelocity; }
			set { this.recordedVelocity = value; }
		}

		public Vector3 desiredVelocity
		{
			get
			{
				if (!this.steering || !this.hasPath)
				{
					return Vector3.zero;
				}
				Vector3 offset = this.target - this.transform.position;
				return offset.sqrMagnitude > 1E-08f ? offset.normalized * this.m_Speed : Vector3.zero;
			}
		}

		/// <summary>
		/// Always false here, even right after a destination is set; in Unity it is true while a
		/// path is still being computed.
		/// </summary>
		public bool pathPending => false;

		public float remainingDistance => this.hasPath ? Vector3.Distance(this.transform.position, this.target) : 0f;

		public void Stop()
		{
			this.steering = false;
		}

		/// <summary>
		/// Ignores the target and marks every path complete; Unity searches the navmesh and can
		/// return false.
		/// </summary>
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		/// <summary>
		/// Moves in a straight line through everything, ignores stoppingDistance and never updates
		/// velocity, unlike Unity's agent.
		/// </summary>
		internal override void EngineUpdate(float dt)
		{
			if (!this.steering || !this.hasPath)
			{
				return;
			}
			Vector3 position = this.transform.position;
			Vector3 offset = this.target - position;
			float step = this.m_Speed * dt;
			if (offset.magnitude <= step)
			{
				this.transform.position = this.target;
				return;
			}
			Vector3 direction = offset.normalized;
			this.transform.position = position + direction * step;
			Vector3 flat = new Vector3(direction.x, 0f, direction.z);
			if (this.m_UpdateRotation && flat.sqrMagnitude > 1E-08f)
			{
				this.transform.rotation = Quaternion.LookRotation(flat);
			}
		}
	}
}

namespace UnityEngine.AI
{
	// Keeps the namespace that scripts import; the navigation types live in UnityEngine (pre-5.5 layout).
	internal static class NavNamespace
	{
	}
}

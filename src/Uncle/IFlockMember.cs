/*
 * Something that can be pushed by a queue force vector.
 */
using UnityEngine;

namespace Uncle
{
	public interface IFlockMember
	{
		void ApplyQueueForce(Vector3 force);
	}
}

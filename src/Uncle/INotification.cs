/*
 * A notification that has a scene object as its handle and can be opened.
 */
using UnityEngine;

namespace Uncle
{
	public interface INotification
	{
		GameObject Handle { get; }

		void Open();
	}
}

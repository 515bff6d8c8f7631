using System;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// The player's look input; it reads nothing once disposed.
	/// </summary>
	public class PlayerInput : IDisposable
	{
		private bool disposed;

		public Vector2 LookAxis
		{
			get { return disposed ? Vector2.zero : new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")); }
		}

		public void Dispose()
		{
			disposed = true;
		}
	}
}

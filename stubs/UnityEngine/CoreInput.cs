// Stand-in for the Unity engine: Input, driven by EngineHost.SetKey, and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> heldThisFrame = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>
		/// An axis gives exactly the value last set, and an unknown name gives 0. Unity throws an
		/// ArgumentException for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;

		internal static void EngineSetAxis(string axisName, float value) => axes[axisName] = value;

		public static bool GetKeyDown(KeyCode key) => heldThisFrame.Contains(key) && !heldLastFrame.Contains(key);

		internal static void EngineSetKey(KeyCode key, bool down)
		{
			if (down)
			{
				held.Add(key);
				pressed.Add(key);
			}
			else
			{
				held.Remove(key);
			}
		}

		internal static void EngineNextFrame()
		{
			heldLastFrame.Clear();
			heldLastFrame.UnionWith(heldThisFrame);
			heldThisFrame.Clear();
			heldThisFrame.UnionWith(held);
			heldThisFrame.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void EngineReset()
		{
			held.Clear();
			heldLastFrame.Clear();
			heldThisFrame.Clear();
			pressed.Clear();
			axes.Clear();
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }

		public static bool visible { get; set; } = true;
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}
}

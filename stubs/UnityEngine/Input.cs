// Stands in for the Unity engine: input, answered from what the player holds in the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's own numbers.
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286,
		RightShift = 303, LeftShift = 304,
		Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333,
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static HashSet<KeyCode> last = new HashSet<KeyCode>();
		private static Touch[] touches = new Touch[0];

		// The player's hook, once per frame: the keys and touches held in this frame. As in Unity,
		// the first touch also stands for mouse button 0 and sets the mouse position.
		public static void SetHeldKeys(IEnumerable<KeyCode> keys, params Touch[] frameTouches)
		{
			last = held;
			held = new HashSet<KeyCode>(keys);
			touches = frameTouches;
			if (touches.Length > 0)
			{
				held.Add(KeyCode.Mouse0);
				mousePosition = new Vector3(touches[0].position.x, touches[0].position.y, 0f);
			}
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		public static Vector3 mousePosition { get; private set; }

		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
	}
}

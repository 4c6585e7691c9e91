// Stand-in for the Unity engine: the value types, input, time and the small components that the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public float magnitude => MathF.Sqrt(x * x + y * y);
		/// <summary>
		/// Only an exactly zero vector gives zero here; Unity's normalized also gives zero for
		/// vectors too small to normalize.
		/// </summary>
		public Vector2 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float k) => new Vector2(a.x * k, a.y * k);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static float Angle(Vector2 a, Vector2 b) => MathF.Abs(MathF.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y)) * Mathf.Rad2Deg;
		public static Vector2 MoveTowards(Vector2 a, Vector2 b, float step) => Distance(a, b) <= step ? b : a + (b - a).normalized * step;
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
	}

	// Only a turn about z, the one rotation a 2D game makes.
	public struct Quaternion {
		internal float angle;
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { angle = z };
	}

	public struct Color {
		public float r, g, b;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
		public static Color red => new Color(1, 0, 0);
		public static Color white => new Color(1, 1, 1);
		public static Color cyan => new Color(0, 1, 1);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f);
	}

	public static class Mathf {
		public const float Rad2Deg = 180 / MathF.PI;
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
	}

	public static class Random {
		static System.Random r = new();
		/// <summary>
		/// NextDouble never returns 1, while Unity's Random.value can return both 0 and 1.
		/// </summary>
		public static float value => (float)r.NextDouble();
	}

	public static class Time {
		/// <summary>
		/// Every frame is exactly 0.02 seconds, where Unity's deltaTime is measured from each real
		/// frame.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static int frameCount { get; internal set; }
		public static float time => frameCount * deltaTime;
	}

	/// <summary>
	/// Only four keys, numbered 0 to 3 in this order; Unity's KeyCode has many more, with other
	/// numbers.
	/// </summary>
	public enum KeyCode { A, D, E, R }

	public static class Input {
		internal static HashSet<KeyCode> held = new(), down = held;
		public static bool GetKey(KeyCode k) => held.Contains(k);
		public static bool GetKeyDown(KeyCode k) => down.Contains(k);
	}

	// There is no renderer, so nothing is drawn.
	public static class Debug {
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default) { }
		public static void DrawRay(Vector3 a, Vector3 dir, Color c) { }
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute(string header) { }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// The screen is a fixed 800 by 600 pixels.
	public class Camera : Component {
		public float orthographicSize = 5;
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 d = p - transform.position;
			return new Vector3(400 + d.x * 300 / orthographicSize, 300 + d.y * 300 / orthographicSize, d.z);
		}
	}

	public class Animator : Component {
		Dictionary<string, bool> bools = new();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.GetValueOrDefault(name);
	}

	public class SpriteRenderer : Component {
		public Color color = Color.white;
	}
}

namespace UnityEngine.UI {
	public class Slider : Component {
		public float minValue, maxValue, value;
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		UnityAction calls;
		public void AddListener(UnityAction call) => calls += call;
		public void Invoke() => calls?.Invoke();
	}
}

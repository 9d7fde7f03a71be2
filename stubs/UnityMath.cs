// Stand-in for the Unity engine's math (UnityEngine.Vector3, Vector2, Quaternion, Mathf), done with System.Numerics.
using System;
using Num = System.Numerics;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public float sqrMagnitude { get { return Dot(this, this); } }

		public static implicit operator Num.Vector3(Vector3 v) { return new Num.Vector3(v.x, v.y, v.z); }
		public static implicit operator Vector3(Num.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(d * a.x, d * a.y, d * a.z); }

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		// Turns current toward target by at most maxRadiansDelta, its length toward target's by at most maxMagnitudeDelta.
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta) {
			float from = MathF.Sqrt(current.sqrMagnitude), to = MathF.Sqrt(target.sqrMagnitude);
			float angle = MathF.Acos(Math.Clamp(Dot(current, target) / (from * to), -1f, 1f));
			Num.Vector3 axis = Num.Vector3.Cross(current, target);
			if (axis.LengthSquared() < 1e-12f)
				axis = Num.Vector3.UnitY;
			Num.Quaternion turn = Num.Quaternion.CreateFromAxisAngle(Num.Vector3.Normalize(axis), Math.Min(angle, maxRadiansDelta));
			return Mathf.MoveTowards(from, to, maxMagnitudeDelta) * (Vector3)Num.Vector3.Transform(Num.Vector3.Normalize(current), turn);
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

		public float SqrMagnitude() { return x * x + y * y; }
	}

	public struct Quaternion {
		Num.Quaternion q;

		public static Quaternion identity { get { return new Quaternion { q = Num.Quaternion.Identity }; } }

		// Degrees about z, then x, then y, as Unity turns them.
		public static Quaternion Euler(float x, float y, float z) {
			const float rad = MathF.PI / 180f;
			return new Quaternion { q = Num.Quaternion.CreateFromYawPitchRoll(y * rad, x * rad, z * rad) };
		}

		public static Quaternion LookRotation(Vector3 forward) {
			// A zero forward vector has length 0 here, so the division gives NaN angles, whereas
			// Unity returns the identity rotation.
			float length = MathF.Sqrt(forward.sqrMagnitude);
			return Euler(-MathF.Asin(forward.y / length) * 180f / MathF.PI, MathF.Atan2(forward.x, forward.z) * 180f / MathF.PI, 0f);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point) { return Num.Vector3.Transform(point, rotation.q); }
	}

	public static class Mathf {
		public const float PI = MathF.PI;

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
		public static float MoveTowards(float current, float target, float maxDelta) {
			return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}
		public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
	}
}

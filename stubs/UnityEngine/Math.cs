// Stand-in for the Unity engine: vectors, rotations, matrices and math helpers (left-handed, degrees, Euler order Z-X-Y).
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator * (Vector2 a, float f) { return new Vector2 (a.x * f, a.y * f); }
		public static Vector2 operator * (float f, Vector2 a) { return a * f; }
		public static Vector2 Lerp (Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01 (t); return a + (b - a) * t; }
		public static Vector2 Scale (Vector2 a, Vector2 b) { return new Vector2 (a.x * b.x, a.y * b.y); }
		public override string ToString () { return "(" + x.ToString ("F2") + ", " + y.ToString ("F2") + ")"; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 down { get { return new Vector3 (0, -1, 0); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Normalize () { this = normalized; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3 (a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator * (float f, Vector3 a) { return a * f; }
		public static Vector3 operator / (Vector3 a, float f) { return new Vector3 (a.x / f, a.y / f, a.z / f); }
		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Angle (Vector3 a, Vector3 b) {
			float d = (float)Math.Sqrt (Dot (a, a) * Dot (b, b));
			return d < 1e-10f ? 0 : (float)Math.Acos (Mathf.Clamp (Dot (a, b) / d, -1, 1)) * Mathf.Rad2Deg;
		}
		public static Vector3 ProjectOnPlane (Vector3 v, Vector3 n) {
			float s = Dot (n, n);
			return s < 1e-10f ? v : v - n * (Dot (v, n) / s);
		}
		public override string ToString () { return "(" + x.ToString ("F2") + ", " + y.ToString ("F2") + ", " + z.ToString ("F2") + ")"; }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		static Quaternion Axis (float deg, float ax, float ay, float az) {
			float h = deg * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin (h);
			return new Quaternion (ax * s, ay * s, az * s, (float)Math.Cos (h));
		}
		public static Quaternion Euler (float x, float y, float z) { return Axis (y, 0, 1, 0) * Axis (x, 1, 0, 0) * Axis (z, 0, 0, 1); }
		public static Quaternion Euler (Vector3 e) { return Euler (e.x, e.y, e.z); }
		public static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}

		// Rotation matrix rows, m[r, c]
		internal float[,] Matrix () {
			return new float[,] {
				{ 1 - 2 * (y * y + z * z), 2 * (x * y - w * z), 2 * (x * z + w * y) },
				{ 2 * (x * y + w * z), 1 - 2 * (x * x + z * z), 2 * (y * z - w * x) },
				{ 2 * (x * z - w * y), 2 * (y * z + w * x), 1 - 2 * (x * x + y * y) } };
		}

		public Vector3 eulerAngles {
			get {
				float[,] m = Matrix ();
				float sx = Mathf.Clamp (-m[1, 2], -1, 1);
				float ex = (float)Math.Asin (sx), ey, ez;
				if (Math.Abs (sx) < 0.9999f) {
					ey = (float)Math.Atan2 (m[0, 2], m[2, 2]);
					ez = (float)Math.Atan2 (m[1, 0], m[1, 1]);
				} else {
					ey = (float)Math.Atan2 (-m[2, 0], m[0, 0]);
					ez = 0;
				}
				return new Vector3 (Mathf.Repeat (ex * Mathf.Rad2Deg, 360), Mathf.Repeat (ey * Mathf.Rad2Deg, 360), Mathf.Repeat (ez * Mathf.Rad2Deg, 360));
			}
		}

		// Rotation whose z axis is forward and y axis is as close to up as possible
		internal static Quaternion LookRotation (Vector3 forward, Vector3 up) {
			// Internal here, whereas Unity's Quaternion.LookRotation is public. A zero forward
			// leaves every matrix term at 0, so the last branch returns (0, 0, 0.5, 0), whereas
			// Unity logs a message and returns identity.
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross (up, f);
			if (r.magnitude < 1e-5f) r = Vector3.Cross (Math.Abs (f.x) < 0.9f ? Vector3.right : Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross (f, r);
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float tr = m00 + m11 + m22;
			if (tr > 0) {
				float s = (float)Math.Sqrt (tr + 1) * 2;
				return new Quaternion ((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			if (m00 > m11 && m00 > m22) {
				float s = (float)Math.Sqrt (1 + m00 - m11 - m22) * 2;
				return new Quaternion (0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			if (m11 > m22) {
				float s = (float)Math.Sqrt (1 + m11 - m00 - m22) * 2;
				return new Quaternion ((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			float s2 = (float)Math.Sqrt (1 + m22 - m00 - m11) * 2;
			return new Quaternion ((m02 + m20) / s2, (m12 + m21) / s2, 0.25f * s2, (m10 - m01) / s2);
		}
	}

	public struct Matrix4x4 {
		float[] m;
		/// <summary>
		/// A default Matrix4x4 has no array and reads as the identity here, whereas a default
		/// matrix in Unity is all zeros.
		/// </summary>
		float this[int r, int c] { get { return m == null ? (r == c ? 1 : 0) : m[r * 4 + c]; } }

		public static Matrix4x4 TRS (Vector3 t, Quaternion q, Vector3 s) {
			float[,] r = q.Matrix ();
			Matrix4x4 res = new Matrix4x4 { m = new float[16] };
			float[] sc = { s.x, s.y, s.z };
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					res.m[i * 4 + j] = r[i, j] * sc[j];
			res.m[3] = t.x; res.m[7] = t.y; res.m[11] = t.z; res.m[15] = 1;
			return res;
		}
		public static Matrix4x4 operator * (Matrix4x4 a, Matrix4x4 b) {
			Matrix4x4 res = new Matrix4x4 { m = new float[16] };
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						res.m[i * 4 + j] += a[i, k] * b[k, j];
			return res;
		}
		public Vector3 MultiplyPoint3x4 (Vector3 p) {
			return new Vector3 (this[0, 0] * p.x + this[0, 1] * p.y + this[0, 2] * p.z + this[0, 3],
				this[1, 0] * p.x + this[1, 1] * p.y + this[1, 2] * p.z + this[1, 3],
				this[2, 0] * p.x + this[2, 1] * p.y + this[2, 2] * p.z + this[2, 3]);
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color (1, 1, 1, 1); } }
		/// <summary>
		/// Prints two decimals per channel, whereas Unity's Color.ToString prints three.
		/// </summary>
		public override string ToString () { return "RGBA(" + r.ToString ("F2") + ", " + g.ToString ("F2") + ", " + b.ToString ("F2") + ", " + a.ToString ("F2") + ")"; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray {
		public Vector3 origin;
		Vector3 dir;
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int (LayerMask m) { return m.value; }
		public static implicit operator LayerMask (int v) { return new LayerMask { value = v }; }
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static float Abs (float f) { return Math.Abs (f); }
		public static float Clamp (float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp (int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01 (float v) { return Clamp (v, 0, 1); }
		public static int Min (int a, int b) { return Math.Min (a, b); }
		public static int Max (int a, int b) { return Math.Max (a, b); }
		public static float Min (float a, float b) { return Math.Min (a, b); }
		public static float Max (float a, float b) { return Math.Max (a, b); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01 (t); }
		public static float Repeat (float t, float length) { return Clamp (t - (float)Math.Floor (t / length) * length, 0, length); }
		public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
		public static float Sqrt (float f) { return (float)Math.Sqrt (f); }
		public static float Sin (float f) { return (float)Math.Sin (f); }
		public static float Cos (float f) { return (float)Math.Cos (f); }
		public static int FloorToInt (float f) { return (int)Math.Floor (f); }

		// Critically damped spring towards target, as Unity's (Game Programming Gems 4)
		public static float SmoothDamp (float current, float target, ref float currentVelocity, float smoothTime) {
			// There are no maxSpeed or deltaTime parameters, so this always steps by
			// Time.deltaTime and acts like Unity's version with an unlimited maxSpeed.
			smoothTime = Max (0.0001f, smoothTime);
			float omega = 2f / smoothTime, x = omega * Time.deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (currentVelocity + omega * change) * Time.deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (target - current > 0 == output > target) {
				output = target;
				currentVelocity = Time.deltaTime > 0 ? (output - target) / Time.deltaTime : 0;
			}
			return output;
		}
	}

	public static class Random {
		static System.Random rng = new System.Random ();
		/// <summary>
		/// A given seed yields System.Random's sequence, not the numbers Unity produces for that
		/// seed.
		/// </summary>
		public static void InitState (int seed) { rng = new System.Random (seed); }
		/// <summary>
		/// NextDouble lies in [0, 1), so max is never returned, whereas Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range (float min, float max) { return min + (float)rng.NextDouble () * (max - min); }
		public static int Range (int min, int max) { return max <= min ? min : rng.Next (min, max); }
	}
}

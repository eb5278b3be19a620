// Stand-in for the Unity 4 engine (UnityEngine): vectors, quaternions, colours, rects and Mathf.
using System;

namespace UnityEngine
{
	/// <summary>
	/// This Vector2 defines no == or != operator, unlike Unity's, so comparing two of them with ==
	/// does not compile.
	/// </summary>
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler(float ex, float ey, float ez)
		{
			// Unity applies z, then x, then y.
			return AngleAxis(ey, Vector3.up) * AngleAxis(ex, Vector3.right) * AngleAxis(ez, Vector3.forward);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
			axis = axis.normalized;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			forward = forward.normalized;
			if(forward.sqrMagnitude < 1e-6f) return identity;
			float yaw = (float)Math.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
			float pitch = -(float)Math.Asin(Mathf.Clamp(forward.y, -1, 1)) * Mathf.Rad2Deg;
			return Euler(pitch, yaw, 0);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if(dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
			// This is a normalized linear blend rather than Unity's spherical interpolation: the
			// ends and the midpoint agree, but other values of t give rotations that differ from
			// Unity's, more so the wider the angle between a and b.
			Quaternion r = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			float m = Mathf.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			return new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w); }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sign(float f) { return f >= 0 ? 1f : -1f; }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1.1e-44f); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color red { get { return new Color(1, 0, 0); } }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		public static implicit operator Color32(Color c)
		{
			return new Color32((byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255));
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 center { get { return new Vector2(x + width / 2, y + height / 2); } }
		public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
		public override string ToString() { return string.Format("({0:F0}, {1:F0}, {2:F0}, {3:F0})", x, y, width, height); }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}

		public float SqrDistance(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			Vector3 c = new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
			return (c - p).sqrMagnitude;
		}

		// Slab test; distance along the ray to the entry point.
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin = 0, tmax = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			distance = 0;
			for(int i = 0; i < 3; i++)
			{
				if(Math.Abs(d[i]) < 1e-8f)
				{
					if(o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if(t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if(tmin > tmax) return false;
			}
			distance = tmin;
			return true;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float d) { return origin + direction * d; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		/// <summary>
		/// A hit with no collider throws here, unlike Unity, which returns null.
		/// </summary>
		public Transform transform { get { return collider.transform; } }
	}

	public static class Random
	{
		/// <summary>
		/// The generator is unseeded and nothing here can seed it, so runs cannot be made to repeat
		/// the way Unity's Random.seed allows.
		/// </summary>
		static System.Random rng = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>
		/// NextDouble never reaches 1, so max itself is never returned, unlike Unity, whose float
		/// Range includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}
}

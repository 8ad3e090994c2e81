// Stand-in for the Unity engine: the math, clock and base classes the mod and the game's stand-in use.
using System;

namespace UnityEngine
{
	public class Object
	{
		private static int lastId;
		private readonly int id = ++lastId;

		public int GetInstanceID() => id;
	}

	public class MonoBehaviour : Object
	{
	}

	public class ScriptableObject : Object
	{
	}

	public static class Time
	{
		// Advanced by the host frame by frame.
		public static float unscaledTime { get; set; }
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		// Max exclusive, as Unity's int overload.
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) => (int)Math.Round(f);

		public static float Round(float f) => (float)Math.Round(f);

		public static int Min(int a, int b) => Math.Min(a, b);

		public static int Max(int a, int b) => Math.Max(a, b);

		public static float Max(float a, float b) => Math.Max(a, b);

		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

		public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		// Rotation by z, then x, then y degrees, as Unity applies Euler angles.
		public static Quaternion Euler(float x, float y, float z)
		{
			double r = Math.PI / 360.0;
			double cx = Math.Cos(x * r), sx = Math.Sin(x * r), cy = Math.Cos(y * r), sy = Math.Sin(y * r), cz = Math.Cos(z * r), sz = Math.Sin(z * r);
			return new Quaternion
			{
				x = (float)(cy * sx * cz + sy * cx * sz),
				y = (float)(sy * cx * cz - cy * sx * sz),
				z = (float)(cy * cx * sz - sy * sx * cz),
				w = (float)(cy * cx * cz + sy * sx * sz)
			};
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v + 2w(q x v) + 2q x (q x v)
			float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(v.x + q.w * tx + (q.y * tz - q.z * ty), v.y + q.w * ty + (q.z * tx - q.x * tz), v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}
}

namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public static class NavMesh
	{
		// No level geometry here: every point is on the NavMesh.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}
}

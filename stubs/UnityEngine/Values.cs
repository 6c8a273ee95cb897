// Stand-in for Unity's engine API: plain values (vectors, colours, rays) and the small static helpers
// that the game calls. Only the members that src/ and example/ use are here.
namespace UnityEngine
{
	/// <summary>
	/// A point or offset on the screen.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// A point or offset in the world.
	/// </summary>
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public static Vector3 back => new Vector3(0f, 0f, -1f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
	}

	/// <summary>
	/// A colour with alpha.
	/// </summary>
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1f, 1f, 1f, 1f);
	}

	/// <summary>
	/// A ray from origin along direction.
	/// </summary>
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	/// <summary>
	/// A set of layers, one bit a layer.
	/// </summary>
	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
	}

	/// <summary>
	/// Float helpers.
	/// </summary>
	public static class Mathf
	{
		public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
		public static int FloorToInt(float f) => (int)System.Math.Floor(f);
	}

	/// <summary>
	/// Random numbers.
	/// </summary>
	public static class Random
	{
		private static readonly System.Random source = new System.Random();

		public static float value => (float)source.NextDouble();
	}

	/// <summary>
	/// Frame time, set by the host before each frame.
	/// </summary>
	public static class Time
	{
		public static float deltaTime;
	}

	/// <summary>
	/// The screen's size in pixels, set by the host.
	/// </summary>
	public static class Screen
	{
		public static int width;
		public static int height;
	}
}

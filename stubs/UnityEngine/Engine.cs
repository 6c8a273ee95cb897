// Stand-in for Unity's engine API: input, camera, ray casts, and the components whose effects are
// drawn or heard in Unity. Those keep what was last asked of them, so that it can be read; nothing is
// drawn, played or simulated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// What a touch is doing.
	/// </summary>
	public enum TouchPhase
	{
		Began
	}

	/// <summary>
	/// One finger on the screen.
	/// </summary>
	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>
	/// The touches of this frame, set by the host.
	/// </summary>
	public static class Input
	{
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static int touchCount => touches.Length;
	}

	/// <summary>
	/// An orthographic camera looking along +z.
	/// </summary>
	public class Camera : Component
	{
		/// <summary>
		/// Half the screen's height in world units.
		/// </summary>
		public float orthographicSize;

		public static Camera main => Host.components.OfType<Camera>().FirstOrDefault(c => c.gameObject.activeSelf);

		public Ray ScreenPointToRay(Vector3 point)
		{
			float unit = 2f * orthographicSize / Screen.height;
			return new Ray(transform.position + new Vector3((point.x - Screen.width * 0.5f) * unit, (point.y - Screen.height * 0.5f) * unit, 0f), Vector3.forward);
		}
	}

	/// <summary>
	/// What a ray cast hit.
	/// </summary>
	public struct RaycastHit
	{
		public BoxCollider collider;
	}

	/// <summary>
	/// An axis-aligned box, scaled by its transform's localScale.
	/// </summary>
	public class BoxCollider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// The distance along the ray at which it enters the box, or infinity when it misses.
		/// </summary>
		internal float Enter(Ray ray)
		{
			Vector3 s = transform.localScale;
			Vector3 c = transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
			float near = 0f;
			float far = float.PositiveInfinity;
			bool hit = Slab(ray.origin.x, ray.direction.x, c.x, size.x * s.x * 0.5f, ref near, ref far)
				&& Slab(ray.origin.y, ray.direction.y, c.y, size.y * s.y * 0.5f, ref near, ref far)
				&& Slab(ray.origin.z, ray.direction.z, c.z, size.z * s.z * 0.5f, ref near, ref far);
			return hit ? near : float.PositiveInfinity;
		}

		private static bool Slab(float origin, float direction, float center, float half, ref float near, ref float far)
		{
			if (direction == 0f)
			{
				return Math.Abs(origin - center) <= half;
			}
			float t1 = (center - half - origin) / direction;
			float t2 = (center + half - origin) / direction;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}

	/// <summary>
	/// Ray casts against the BoxColliders of active GameObjects.
	/// </summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float nearest = maxDistance;
			foreach (BoxCollider box in Host.components.OfType<BoxCollider>())
			{
				if (box.gameObject.activeSelf && (layerMask & (1 << box.gameObject.layer)) != 0)
				{
					float enter = box.Enter(ray);
					if (enter <= nearest)
					{
						nearest = enter;
						hitInfo.collider = box;
					}
				}
			}
			return hitInfo.collider != null;
		}
	}

	/// <summary>
	/// A body that physics would move; nothing is simulated here.
	/// </summary>
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}
	}

	/// <summary>
	/// Keeps the last trigger set.
	/// </summary>
	public class Animator : Component
	{
		public string lastTrigger;

		public void SetTrigger(string name)
		{
			lastTrigger = name;
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
		}
	}

	/// <summary>
	/// Keeps that it was played.
	/// </summary>
	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}
	}

	/// <summary>
	/// Keeps that it was cleared.
	/// </summary>
	public class TrailRenderer : Component
	{
		public bool cleared;

		public void Clear()
		{
			cleared = true;
		}
	}

	/// <summary>
	/// A sound.
	/// </summary>
	public class AudioClip : Object
	{
	}

	/// <summary>
	/// Keeps the last clip played.
	/// </summary>
	public class AudioSource : Component
	{
		public AudioClip lastClip;
		public int plays;

		public void PlayOneShot(AudioClip clip)
		{
			lastClip = clip;
			plays++;
		}
	}

	/// <summary>
	/// A shape.
	/// </summary>
	public class Mesh : Object
	{
	}

	/// <summary>
	/// Holds the mesh that is drawn.
	/// </summary>
	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	/// <summary>
	/// An image.
	/// </summary>
	public class Texture2D : Object
	{
	}

	/// <summary>
	/// A material shared by renderers.
	/// </summary>
	public class Material : Object
	{
		public Color color;
		public Texture2D mainTexture;
	}

	/// <summary>
	/// Saved integers, kept in PlayerPrefs.txt in the working folder as key=value lines.
	/// </summary>
	public static class PlayerPrefs
	{
		private const string file = "PlayerPrefs.txt";
		private static Dictionary<string, int> values;

		public static int GetInt(string key)
		{
			return Values.TryGetValue(key, out int value) ? value : 0;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		private static Dictionary<string, int> Values => values ??= !File.Exists(file) ? new Dictionary<string, int>()
			: File.ReadAllLines(file).Where(l => l.Contains('=')).Select(l => l.Split('=')).ToDictionary(p => p[0].Trim(), p => int.Parse(p[1]));

		private static void Save()
		{
			File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}
	}
}

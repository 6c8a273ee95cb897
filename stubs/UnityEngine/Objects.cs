// Stand-in for Unity's engine API: objects, components and behaviours, with the host's part that
// Unity itself plays (scene start, frames, coroutines) in the class Host, which is not Unity API.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Anything with a name.
	/// </summary>
	public class Object
	{
		public virtual string name { get; set; }
	}

	/// <summary>
	/// An object of the scene, holding components.
	/// </summary>
	public class GameObject : Object
	{
		public int layer;
		public Transform transform;
		public bool activeSelf { get; private set; } = true;

		private readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Host.components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}
	}

	/// <summary>
	/// A part of a GameObject; its name is the GameObject's.
	/// </summary>
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	/// <summary>
	/// Position, rotation and scale as plain values: a parent's move does not carry its children.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 eulerAngles;
		public Vector3 localScale = Vector3.one;
		public Transform parent;
	}

	/// <summary>
	/// A UI element's transform.
	/// </summary>
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
	}

	/// <summary>
	/// Waits the given seconds of frame time in a coroutine.
	/// </summary>
	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A script: the host calls its Awake, Start and Update, and runs its coroutines.
	/// </summary>
	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Host.Start(new Host.Routine { owner = this, body = routine });
		}

		public void StopAllCoroutines()
		{
			Host.routines.RemoveAll(r => r.owner == this);
		}
	}

	/// <summary>
	/// Not Unity API: the host's part that the Unity player plays. It starts a scene (Awake on every
	/// behaviour in the order they were added, then Start) and runs frames (Update on the behaviours
	/// of active GameObjects, then the coroutines that are due).
	/// </summary>
	public static class Host
	{
		/// <summary>
		/// A running coroutine and the frame time it still waits.
		/// </summary>
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float wait;
		}

		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Routine> routines = new List<Routine>();

		/// <summary>
		/// Drops the objects and coroutines of the scene before; the GameObjects made after it form
		/// the new scene.
		/// </summary>
		public static void NewScene()
		{
			components.Clear();
			routines.Clear();
		}

		public static void StartScene()
		{
			MonoBehaviour[] behaviours = components.OfType<MonoBehaviour>().ToArray();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				Call(behaviour, "Awake");
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				Call(behaviour, "Start");
			}
		}

		/// <summary>
		/// Runs one frame; the touches are those that the frame's Input shows.
		/// </summary>
		public static void Frame(float deltaTime, params Touch[] touches)
		{
			Time.deltaTime = deltaTime;
			Input.touches = touches;
			// Coroutines started during this frame's Updates resume from the next frame on.
			Routine[] due = routines.ToArray();
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
			{
				if (behaviour.gameObject.activeSelf)
				{
					Call(behaviour, "Update");
				}
			}
			foreach (Routine routine in due)
			{
				// The small margin lets a wait of s seconds end on the frame that sums to s.
				if (routines.Contains(routine) && (routine.wait -= deltaTime) <= 0.0001f)
				{
					Step(routine);
				}
			}
			Input.touches = new Touch[0];
		}

		internal static void Start(Routine routine)
		{
			routines.Add(routine);
			Step(routine);
		}

		private static void Step(Routine routine)
		{
			if (routine.body.MoveNext())
			{
				routine.wait = routine.body.Current is WaitForSeconds w ? w.seconds : 0f;
			}
			else
			{
				routines.Remove(routine);
			}
		}

		private static void Call(MonoBehaviour behaviour, string method)
		{
			behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
		}
	}
}

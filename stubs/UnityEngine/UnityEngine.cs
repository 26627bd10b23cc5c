// A stand-in for the Unity engine, not the engine: only the members that the game calls, and the
// engine's own part in its plainest form (component messages, frames of a fixed 0.02 s and
// coroutines). No rendering, physics or input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		private static int lastId;
		private readonly int id = ++lastId;

		public int GetInstanceID() {
			return id;
		}
	}

	public class Component : Object {
		internal bool awoken;

		public GameObject gameObject { get; internal set; }
		public Transform transform {
			get { return gameObject.transform; }
		}
		internal void send(string message) {
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke(this, null);
			}
		}
	}

	public class MonoBehaviour : Component {
		public void StartCoroutine(IEnumerator routine) {
			Engine.startCoroutine(this, routine);
		}
	}

	public sealed class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
	}

	public sealed class GameObject : Object {
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public readonly Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) {
			transform = new Transform { gameObject = this };
			all.Add(this);
		}
		/// <summary>
		/// Awake and OnEnable come at once on an active object, and with SetActive(true) on an inactive one.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add(component);
			if (activeSelf) {
				enable(component);
			}
			return component;
		}
		public void SetActive(bool value) {
			if (value != activeSelf) {
				activeSelf = value;
				foreach (Component component in components.ToArray()) {
					if (value) {
						enable(component);
					}
					else {
						component.send("OnDisable");
					}
				}
			}
		}
		private static void enable(Component component) {
			if (!component.awoken) {
				component.awoken = true;
				component.send("Awake");
			}
			component.send("OnEnable");
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion {
		public static readonly Quaternion identity = new Quaternion { w = 1 };
		public float x, y, z, w;
	}

	public static class Time {
		public static float deltaTime {
			get { return 0.02f; }
		}
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame {
	}

	/// <summary>
	/// The host's frame loop. A coroutine runs to its first yield when started; a coroutine whose
	/// object is inactive is dropped, as in Unity.
	/// </summary>
	public static class Engine {
		private sealed class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
			public bool endOfFrame;
		}

		private static int frame;
		private static List<Routine> routines = new List<Routine>();

		/// <summary>
		/// One frame: every enabled component's FixedUpdate, then its Update, then the coroutines
		/// that are due, and last those waiting for the end of this frame.
		/// </summary>
		public static void RunFrame() {
			frame++;
			send("FixedUpdate");
			send("Update");
			resume(false);
			resume(true);
		}
		internal static void startCoroutine(MonoBehaviour owner, IEnumerator body) {
			advance(new Routine { owner = owner, body = body });
		}
		private static void send(string message) {
			foreach (GameObject obj in GameObject.all.ToArray()) {
				foreach (Component component in obj.components.ToArray()) {
					if (obj.activeSelf) {
						component.send(message);
					}
				}
			}
		}
		private static void resume(bool endOfFrame) {
			foreach (Routine routine in routines.ToArray()) {
				if (routine.endOfFrame == endOfFrame && routine.frame <= frame) {
					routines.Remove(routine);
					if (routine.owner.gameObject.activeSelf) {
						advance(routine);
					}
				}
			}
		}
		private static void advance(Routine routine) {
			if (routine.body.MoveNext()) {
				WaitForSeconds wait = routine.body.Current as WaitForSeconds;
				routine.endOfFrame = routine.body.Current is WaitForEndOfFrame;
				if (routine.endOfFrame) {
					routine.frame = frame;
				}
				else if (wait != null) {
					routine.frame = frame + (int)Math.Ceiling((decimal)wait.seconds / (decimal)Time.deltaTime);
				}
				else {
					routine.frame = frame + 1;
				}
				routines.Add(routine);
			}
		}
	}
}

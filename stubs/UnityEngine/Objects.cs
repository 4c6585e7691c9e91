// Stand-in for the Unity engine: objects, components, transforms, scenes and the frame loop that a host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool dead;

		// A prefab is an inactive object; its copy is active.
		public static GameObject Instantiate(GameObject original, Transform parent) {
			GameObject g = (GameObject)original.MemberwiseClone();
			g.components = original.components.Select(c => (Component)c.MemberwiseClone()).ToList();
			g.components.ForEach(c => c.gameObject = g);
			g.transform = (Transform)g.components[0];
			g.transform.parent = parent;
			// The copy is always active and keeps the original's name, and the original's children
			// are not copied; Unity's copy keeps the original's active state, gets "(Clone)" added
			// to its name and brings the whole child hierarchy.
			g.activeSelf = true;
			Engine.objects.Add(g);
			return g;
		}

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			GameObject g = Instantiate(original, null);
			g.transform.position = position;
			g.transform.rotation = rotation;
			return g;
		}

		public static void Destroy(Object obj, float seconds = 0) => Engine.doomed.Add((obj, Time.time + seconds));

		public static T[] FindObjectsOfType<T>() => Engine.Live.SelectMany(o => o.components.OfType<T>()).ToArray();
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; internal set; } = true;
		public Transform transform { get; internal set; }
		internal List<Component> components = new();

		public GameObject(string name = "GameObject", params Type[] types) {
			this.name = name;
			Engine.objects.Add(this);
			transform = (Transform)AddComponent(types.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
			foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
		}

		public void SetActive(bool value) => activeSelf = value;
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public static GameObject Find(string name) => Engine.Live.FirstOrDefault(o => o.name == name);
		public static GameObject FindGameObjectWithTag(string tag) => Engine.Live.FirstOrDefault(o => o.tag == tag);
		internal void Send(string message, object arg) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) b.Send(message, arg);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		/// <summary>
		/// Inactive child objects are included here, while Unity's GetComponentsInChildren skips
		/// them unless asked to include inactive ones.
		/// </summary>
		public T[] GetComponentsInChildren<T>() => gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
		public bool CompareTag(string tag) => gameObject.tag == tag;
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
		internal void Send(string message, object arg = null) {
			MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(this, m.GetParameters().Length > 0 ? new[] { arg } : null);
		}
	}

	public class Transform : Component {
		public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
		/// <summary>
		/// Setting parent here keeps the local position, so the world position moves; Unity's
		/// parent setter keeps the world position instead.
		/// </summary>
		public Transform parent;
		float angle;
		internal Transform[] children => Engine.objects.Select(o => o.transform).Where(t => t.parent == this).ToArray();

		public Vector3 position {
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => Quaternion.Euler(0, 0, angle + (parent == null ? 0 : parent.rotation.angle));
			set => angle = value.angle - (parent == null ? 0 : parent.rotation.angle);
		}
		public Vector3 right => Turn(new Vector3(1, 0, 0), rotation.angle);

		internal Vector3 TransformPoint(Vector3 p) {
			p = localPosition + Turn(new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z), angle);
			return parent == null ? p : parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if(parent != null) p = parent.InverseTransformPoint(p);
			p = Turn(p - localPosition, -angle);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}
		static Vector3 Turn(Vector3 v, float degrees) {
			float c = MathF.Cos(degrees / Mathf.Rad2Deg), s = MathF.Sin(degrees / Mathf.Rad2Deg);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}
	}

	public class RectTransform : Transform { }

	// The host calls Frame once for each frame of Time.deltaTime, with the keys held in it.
	public static class Engine {
		internal static List<GameObject> objects = new();
		internal static List<(Object obj, float time)> doomed = new();
		static List<(MonoBehaviour owner, IEnumerator routine, float time)> routines = new();

		/// <summary>
		/// Only each object's own flag counts, so a child of an inactive parent is still found and
		/// run here, where Unity leaves it out.
		/// </summary>
		internal static IEnumerable<GameObject> Live => objects.Where(o => o.activeSelf).ToArray();

		public static void Frame(params KeyCode[] keys) {
			End();
			Input.down = new HashSet<KeyCode>(keys.Except(Input.held));
			Input.held = new HashSet<KeyCode>(keys);
			Send("Start");
			Send("FixedUpdate");
			Physics2D.Step();
			Send("Update");
			foreach (var r in routines.ToArray()) {
				if(!r.owner.dead && r.time > Time.time + 0.001f) continue;
				routines.Remove(r);
				if(!r.owner.dead) Resume(r.owner, r.routine);
			}
			End();
			Time.frameCount++;
		}

		static void Send(string message) {
			foreach (MonoBehaviour b in Live.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray()) {
				if(message == "Start" ? b.started : !b.started) continue;
				b.started = true;
				b.Send(message);
			}
		}

		// Runs a coroutine to its next yield: null waits a frame.
		internal static void Resume(MonoBehaviour owner, IEnumerator routine) {
			if(routine.MoveNext()) routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : Time.deltaTime)));
		}

		static void End() {
			foreach (var d in doomed.ToArray()) {
				if(d.time > Time.time + 0.001f) continue;
				doomed.Remove(d);
				Kill(d.obj);
			}
			if(SceneManager.loading is int index) {
				objects.Clear();
				doomed.Clear();
				routines.Clear();
				Physics2D.Clear();
				SceneManager.loading = null;
				SceneManager.active.buildIndex = index;
				SceneManager.scenes[index]();
			}
		}

		static void Kill(Object obj) {
			obj.dead = true;
			if(obj is Component c) c.gameObject.components.Remove(c);
			if(obj is not GameObject g) return;
			objects.Remove(g);
			g.components.ForEach(k => k.dead = true);
		}
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public int buildIndex;
	}

	// The host registers a builder for each build index, that builds the scene anew on each load.
	public static class SceneManager {
		public static readonly Dictionary<int, Action> scenes = new();
		internal static Scene active;
		internal static int? loading;
		public static Scene GetActiveScene() => active;
		public static void LoadScene(int buildIndex) => loading = buildIndex;
	}
}

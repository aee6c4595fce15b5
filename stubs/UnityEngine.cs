// Stand-in for the Unity engine, not the real thing: only the types and members that src/ calls, plus
// the scene list, level loading and frame loop that the host in example/ drives. See ../shared/DESIGN.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable 660, 661
namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public void Normalize() { float m = magnitude; if (m > 0) { x /= m; y /= m; z /= m; } }
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion AngleAxis(float degrees, Vector3 axis) {
			axis.Normalize();
			double half = degrees * Math.PI / 360;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Bounds {
		public Vector3 min, max;
		internal static Bounds Around(Vector3 centre, Vector3 size) => new Bounds { min = centre - size * 0.5f, max = centre + size * 0.5f };
	}

	public struct Ray {
		public Vector3 origin;
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public struct LayerMask {
		/// <summary>
		/// Any other name gives -1 here, unlike Unity, where built-in layers such as "Water" have
		/// their own numbers.
		/// </summary>
		public static int NameToLayer(string name) => name == "Default" ? 0 : name == "Ignore Raycast" ? 2 : -1;
	}

	public class Object {
		internal bool destroyed;
		public string name;
		public override string ToString() => name;

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);

		/// <summary>
		/// The object is marked destroyed and leaves the scene at once, unlike Unity, which
		/// destroys it at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) {
			obj.destroyed = true;
			if (obj is GameObject go) {
				go.components.ForEach(c => c.destroyed = true);
				Engine.scene.Remove(go);
			}
		}

		public static Object[] FindObjectsOfType(Type type) {
			Component[] found = Engine.Live().SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
			Array typed = Array.CreateInstance(type, found.Length);
			Array.Copy(found, typed, found.Length);
			return (Object[])typed;
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public int layer;
		public bool activeSelf = true;
		public readonly Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this, name = name };
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		/// <summary>
		/// This looks only at the object itself, unlike Unity, which also searches its children.
		/// </summary>
		public T GetComponentInChildren<T>() => GetComponent<T>();
		public void SetActive(bool value) { activeSelf = value; }
		public static GameObject Find(string name) => Engine.Live().FirstOrDefault(go => go.name == name);
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		public void Rotate(Vector3 axis, float degrees) { rotation = rotation * Quaternion.AngleAxis(degrees, axis); }
	}

	public class Material : Object {
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component {
		public Material material;
		public Bounds bounds => Bounds.Around(transform.position, transform.localScale);
	}

	public class MeshRenderer : Renderer { }

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public static void print(object message) { Debug.Log(message); }

		/// <summary>
		/// This runs the coroutine only up to its first yield and never resumes it, unlike Unity.
		/// </summary>
		public void StartCoroutine(string methodName) {
			((IEnumerator)Engine.Call(this, methodName)).MoveNext();
		}
	}

	public class Camera : Behaviour {
		/// <summary>
		/// Any live camera counts here, unlike Unity, which returns the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => Engine.Live().Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		/// <summary>The stand-in screen shows the board from straight above, one unit to a world unit.</summary>
		public Ray ScreenPointToRay(Vector3 point) =>
			new Ray { origin = new Vector3(point.x, 100, point.y) };
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public void AddForce(Vector3 force) { velocity = velocity + force * Time.deltaTime; }
		/// <summary>
		/// True only at exactly zero velocity, unlike Unity, which lets a body sleep once its
		/// energy has stayed low for a while.
		/// </summary>
		public bool IsSleeping() => velocity.magnitude == 0;
	}

	public static class Physics {
		/// <summary>Rays come only from ScreenPointToRay, so they point straight down.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			Renderer nearest = Engine.Live()
				.Where(go => go.layer != LayerMask.NameToLayer("Ignore Raycast"))
				.Select(go => go.GetComponent<Renderer>())
				.Where(r => r != null && Under(r.bounds, ray.origin))
				.OrderByDescending(r => r.bounds.max.y).FirstOrDefault();
			hit = new RaycastHit { transform = nearest?.transform };
			return nearest != null;
		}

		/// <summary>Whether box b lies straight below point p.</summary>
		static bool Under(Bounds b, Vector3 p) => p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z && b.max.y <= p.y;

		static bool Overlap(Bounds a, Bounds b) =>
			a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

		/// <summary>Bodies slide on the board with friction, fall beside it, and hand their velocity on.</summary>
		internal static void Step() {
			List<Rigidbody> bodies = Engine.Live().Select(go => go.GetComponent<Rigidbody>()).Where(b => b != null).ToList();
			foreach (Rigidbody body in bodies) {
				Vector3 v = body.velocity, pos = body.transform.position;
				bool onBoard = Engine.Live().Any(go => go.GetComponent<Rigidbody>() == null
					&& go.GetComponent<Renderer>() is Renderer r && Under(r.bounds, pos));
				if (onBoard) {
					v.y = 0;
					float speed = v.magnitude;
					v = speed > 0 ? v * (Math.Max(0, speed - 10 * Time.deltaTime) / speed) : v;
				} else {
					v.y -= 9.81f * Time.deltaTime;
				}
				Vector3 next = pos + v * Time.deltaTime;
				Rigidbody ahead = bodies.FirstOrDefault(o => o != body
					&& Overlap(Bounds.Around(next, body.transform.localScale), Bounds.Around(o.transform.position, o.transform.localScale))
					&& Dot(o.transform.position - pos, v) > 0);
				if (ahead != null) {
					ahead.velocity = v;
					v = Vector3.zero;
				} else {
					body.transform.position = next;
				}
				body.velocity = v;
			}
		}

		static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	}

	public static class Input {
		public static readonly HashSet<string> buttons = new HashSet<string>();
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;
		public static bool GetButton(string name) => buttons.Contains(name);
		public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0;
	}

	public static class Time {
		/// <summary>
		/// Fixed for every frame, unlike Unity, where it is the measured time of the last frame.
		/// </summary>
		public const float deltaTime = 0.02f;
	}

	public static class Mathf {
		public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public class WaitForSeconds {
		public WaitForSeconds(float seconds) { }
	}

	public static class Application {
		/// <summary>Set by the host: builds level n into the scene.</summary>
		public static Action<int> levelBuilder;
		public static int loadedLevel;

		public static void LoadLevel(int level) {
			Engine.scene.ToList().ForEach(Object.Destroy);
			loadedLevel = level;
			levelBuilder(level);
			Engine.Behaviours(Engine.Live()).ForEach(b => Engine.Call(b, "Awake"));
		}
	}

	/// <summary>The stand-in's scene and frame loop.</summary>
	public static class Engine {
		public static readonly List<GameObject> scene = new List<GameObject>();

		public static IEnumerable<GameObject> Live() => scene.Where(go => go.activeSelf).ToList();

		internal static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects) => objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

		internal static object Call(object target, string method) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);

		/// <summary>One frame: the physics step, then Start (once) and Update of each active behaviour.</summary>
		public static void Frame() {
			Physics.Step();
			foreach (MonoBehaviour b in Behaviours(scene.ToList())) {
				if (b.destroyed || !b.gameObject.activeSelf) continue;
				if (!b.started) {
					b.started = true;
					Call(b, "Start");
				}
				Call(b, "Update");
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}
}

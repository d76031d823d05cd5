// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems), not the engine itself:
// only the members that the FifoThek scripts call, and Host, the part with which a host program builds a
// scene and runs its frames on a simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		/// <summary>
		/// A zero vector becomes NaN here, whereas Unity's Normalize sets a vector that is too
		/// small to normalize to zero.
		/// </summary>
		public void Normalize() { this = From(N.Vector3.Normalize(ToN())); }
		internal N.Vector3 ToN() => new N.Vector3(x, y, z);
		internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.ToN() + b.ToN());
		public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.ToN() - b.ToN());
		public static Vector3 operator *(Vector3 a, float f) => From(a.ToN() * f);
		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Quaternion
	{
		internal N.Quaternion q;
		Quaternion(N.Quaternion q) { this.q = N.Quaternion.Normalize(q); }
		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
		internal Quaternion inverse => new Quaternion(N.Quaternion.Inverse(q));
		public static Quaternion AngleAxis(float angle, Vector3 axis) =>
			new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.ToN()), angle * MathF.PI / 180));
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			N.Vector3 a = N.Vector3.Normalize(fromDirection.ToN()), b = N.Vector3.Normalize(toDirection.ToN());
			N.Vector3 axis = N.Vector3.Cross(a, b);
			if (axis.LengthSquared() < 1e-12f) // same or opposite directions: any axis across a
				axis = N.Vector3.Cross(a, MathF.Abs(a.X) < 0.9f ? N.Vector3.UnitX : N.Vector3.UnitY);
			return new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), MathF.Acos(Math.Clamp(N.Vector3.Dot(a, b), -1, 1))));
		}
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = MathF.Min(MathF.Abs(N.Quaternion.Dot(a.q, b.q)), 1);
			return dot > 0.999999f ? 0 : MathF.Acos(dot) * 360 / MathF.PI;
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
		public static Vector3 operator *(Quaternion rotation, Vector3 point) => Vector3.From(N.Vector3.Transform(point.ToN(), rotation.q));
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
	}

	public class Sprite { public string name; }

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit { }

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Application
	{
		/// <summary>
		/// This is a writable field here; in Unity, persistentDataPath is a read-only property that
		/// the platform sets.
		/// </summary>
		public static string persistentDataPath = ".";
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1080 × 1920 here, whereas Unity reports the real screen size.
		/// </summary>
		public static int width = 1080, height = 1920;
	}

	public static class Handheld
	{
		/// <summary>
		/// This only logs a line here, whereas Unity vibrates the device.
		/// </summary>
		public static void Vibrate() => Debug.Log("(Vibration)");
	}

	public struct Touch { public int fingerId; }

	public static class Input
	{
		static Vector3? press;
		// host: the player taps this screen point during the next frame
		public static void Press(Vector3 screenPoint) => press = screenPoint;
		internal static void EndFrame() => press = null;
		public static bool GetMouseButtonDown(int button) => button == 0 && press != null;
		public static Vector3 mousePosition => press ?? new Vector3();
		public static int touchCount => press == null ? 0 : 1;
		public static Touch GetTouch(int index) => new Touch { fingerId = index };
	}

	public static class JsonUtility
	{
		static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	public class WWWForm
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		internal HttpContent Content() => new FormUrlEncodedContent(fields);
		public byte[] data => Content().ReadAsByteArrayAsync().Result;
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
	}

	// Posts the form when made, so the request is done when a coroutine that yields it goes on.
	public class WWW
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string error;

		public WWW(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = form.Content() });
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}

	public class GameObject
	{
		public string name;
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, so casting any transform to RectTransform
			// works; in Unity only UI objects have one.
			transform = new RectTransform { gameObject = this };
			Host.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public void SetActive(bool value) => activeSelf = value;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T[] GetComponentsInChildren<T>(bool includeInactive) => !includeInactive && !activeInHierarchy ? new T[0] :
			components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

		public static GameObject Find(string name) => Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
	}

	public class Component
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Transform parent { get; private set; }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform newParent)
		{
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : parent.rotation.inverse * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
	}

	public class RectTransform : Transform { }

	public class SphereCollider : Component
	{
		public float radius = 0.5f;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public static void print(object message) => Debug.Log(message);
		public void Invoke(string methodName, float time) => Host.invokes.Add((Host.time + time, this, methodName));

		/// <summary>
		/// The first step runs at once and then one more step runs per frame, whatever the routine
		/// yields, whereas Unity honours yield instructions such as WaitForSeconds.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				Host.coroutines.Add(routine);
		}

		internal void Call(string methodName) =>
			GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = MathF.Tan(fieldOfView * MathF.PI / 360), aspect = (float)Screen.width / Screen.height;
			Vector3 direction = transform.rotation * new Vector3((2 * position.x / Screen.width - 1) * tan * aspect, (2 * position.y / Screen.height - 1) * tan, 1);
			direction.Normalize();
			return new Ray(transform.position, direction);
		}
	}

	public static class Physics
	{
		/// <summary>
		/// hitInfo is always left empty here and only sphere colliders count, whereas Unity fills
		/// in the hit point, collider and distance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<SphereCollider>()).Any(sphere =>
			{
				N.Vector3 toCentre = (sphere.transform.position - ray.origin).ToN();
				float along = N.Vector3.Dot(toCentre, ray.direction.ToN());
				return along > 0 && (toCentre - ray.direction.ToN() * along).Length() <= sphere.radius;
			});
		}
	}

	// The host's part: the scene's objects and the frame loop on a simulated clock.
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(float at, MonoBehaviour target, string methodName)> invokes = new List<(float, MonoBehaviour, string)>();
		internal static List<IEnumerator> coroutines = new List<IEnumerator>();
		public static float time;
		public const float frameTime = 0.05f;

		public static void Reset()
		{
			objects.Clear();
			invokes.Clear();
			coroutines.Clear();
			time = 0;
		}

		static List<MonoBehaviour> Running() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

		public static void Frame()
		{
			time += frameTime;
			foreach (MonoBehaviour behaviour in Running().Where(b => !b.started))
			{
				behaviour.started = true;
				behaviour.Call("Start");
			}
			foreach (MonoBehaviour behaviour in Running())
				if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
					behaviour.Call("Update");
			foreach (var due in invokes.Where(i => i.at <= time).OrderBy(i => i.at).ToList())
			{
				invokes.Remove(due);
				due.target.Call(due.methodName);
			}
			foreach (IEnumerator routine in coroutines.ToList())
				if (!routine.MoveNext())
					coroutines.Remove(routine);
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			for (float end = time + seconds - frameTime / 2; time < end;)
				Frame();
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}
}

namespace UnityEngine.EventSystems
{
	// The host draws no UI, so no tap lands on a UI element.
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public GameObject currentSelectedGameObject;
		public EventSystem() { current = this; }
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
}

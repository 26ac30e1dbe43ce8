// Stand-in for the Unity engine (namespaces UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only the
// members that the game's scripts call, doing their work plainly, and Host, what Unity's player loop does for them:
// messages by name, Invoke timers, the frame step and scene loads. It draws nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine {

	public static class Host {
		public static Action<string> loadScene;
		internal static string pendingScene;
		internal static float time;
		internal static List<(MonoBehaviour target, string method, float at)> timers = new List<(MonoBehaviour, string, float)>();

		// calls the method of that name, public or not, as Unity sends a message; an exception is logged and play goes on
		public static void Send(Component c, string method, object value = null) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || c.destroyed) {
				return;
			}
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e) {
				Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}

		public static void Frame() {
			if (pendingScene != null) {
				GameObject.scene.ToList().ForEach(Object.Destroy);
				timers.Clear();
				string name = pendingScene;
				pendingScene = null;
				loadScene(name);
			}
			time += Time.deltaTime;
			List<MonoBehaviour> live = GameObject.scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in live.Where(b => !b.started)) {
				b.started = true;
				Send(b, "Start");
			}
			live.ForEach(b => Send(b, "Update"));
			foreach (var timer in timers.Where(t => t.at <= time).ToList()) {
				timers.Remove(timer);
				Send(timer.target, timer.method);
			}
		}
	}

	public class Object {
		public string name;
		internal bool destroyed;

		// a destroyed object compares equal to null, as in Unity
		public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => base.Equals(other);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// this takes effect at once and sends no OnDestroy, while Unity destroys at the end of the
		/// frame and calls OnDestroy.
		/// </summary>
		public static void Destroy(Object obj) {
			obj.destroyed = true;
			if (obj is GameObject g) {
				GameObject.scene.Remove(g);
				g.components.ForEach(c => c.destroyed = true);
			}
			else if (obj is Component c) {
				c.gameObject.components.Remove(c);
			}
		}

		// clones the GameObject with its children and components; references inside the tree point at the clones,
		// and each renderer gets its own material
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			Copy((GameObject)(Object)original, copies);
			foreach (Object o in copies.Values) {
				for (Type t = o.GetType(); t != typeof(Object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object v = f.GetValue(o);
						if (v is Material m) {
							f.SetValue(o, m.MemberwiseClone());
						}
						else if (v is Object r && copies.ContainsKey(r)) {
							f.SetValue(o, copies[r]);
						}
						else if (v is IList list) {
							IList l = (IList)Activator.CreateInstance(v.GetType());
							foreach (Object x in list) {
								l.Add(copies[x]);
							}
							f.SetValue(o, l);
						}
					}
				}
			}
			GameObject root = (GameObject)copies[original];
			root.name += "(Clone)";
			// only the position is applied and the rotation argument is ignored, and the original
			// must be a GameObject, while Unity applies the rotation and also clones from a
			// component.
			root.transform.position = position;
			foreach (GameObject g in copies.Values.OfType<GameObject>()) {
				GameObject.scene.Add(g);
				g.components.ForEach(c => Host.Send(c, "Awake"));
			}
			return (T)(Object)root;
		}

		static void Copy(GameObject g, Dictionary<Object, Object> copies) {
			copies[g] = (Object)g.MemberwiseClone();
			g.components.ForEach(c => copies[c] = (Object)c.MemberwiseClone());
			g.transform.children.ForEach(child => Copy(child.gameObject, copies));
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();

		public bool activeSelf { get; private set; } = true;
		public Transform transform => GetComponent<Transform>();

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			Host.Send(c, "Awake");
			return c;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		/// <summary>
		/// this only sets the flag: no OnEnable or OnDisable is sent and children keep running,
		/// while Unity sends those messages and an inactive parent stops its children.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
		/// <summary>
		/// a missing method is skipped silently, while Unity's SendMessage by default logs an error
		/// when nothing receives it.
		/// </summary>
		public void SendMessage(string methodName, object value = null) => components.ToList().ForEach(c => Host.Send(c, methodName, value));
		/// <summary>
		/// the name is matched whole, while Unity reads a name with '/' as a path through the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name) => scene.Find(g => g.activeSelf && g.name == name);
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public void Invoke(string methodName, float time) => Host.timers.Add((this, methodName, Host.time + time));
	}

	// positions are world positions: the scenes' parents stand at the origin, unrotated and unscaled
	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 localEulerAngles;
		internal List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Vector3 localPosition { get => position; set => position = value; }
		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				// null throws here, while Unity takes null as moving the object to the root.
				value.children.Add(this);
			}
		}
		public Transform Find(string n) => children.Find(c => c.gameObject.name == n);
		public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
	}

	// the screen is the world plane: a screen point is the world point under it
	public class Camera : Component {
		public static Camera main;
		void Awake() => main = this;
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public class Mesh : Object { }
	public class Texture : Object { }
	public class AudioClip : Object { }

	public class Material : Object {
		public Texture mainTexture;
		public Vector2 mainTextureScale;
		public Vector2 mainTextureOffset;
		public void SetTextureScale(string name, Vector2 value) => mainTextureScale = value;
		public void SetTextureOffset(string name, Vector2 value) => mainTextureOffset = value;
	}

	public class Renderer : Component {
		public Material material = new Material();
		public int sortingOrder;
		public string sortingLayerName;
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component {
		public Mesh mesh;
	}
	public class Collider : Component {
		public bool enabled = true;
	}
	public class BoxCollider : Collider { }

	// no sound device: it prints the clip that it would play
	public class AudioSource : Component {
		public AudioClip clip;
		public void PlayOneShot(AudioClip clip, float volumeScale) => Debug.Log("sound: " + clip.name);
	}

	public class HideInInspector : Attribute { }

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
		public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => $"({x:F2}, {y:F2})";
	}

	public struct Vector3 {
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0), forward = new Vector3(0, 0, 1);
		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(Vector3 a, float d) => d * a;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + Mathf.Clamp(t, 0, 1) * (b - a);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion {
		public static Quaternion identity => new Quaternion();
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
	}

	public static class Mathf {
		public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
	}

	public static class Random {
		static readonly System.Random random = new System.Random();
		public static float value => (float)random.NextDouble();
		public static float Range(float min, float max) => min + value * (max - min);
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time {
		/// <summary>
		/// a fixed, writable step, while Unity's is read-only and measured from each frame.
		/// </summary>
		public static float deltaTime = 0.02f;
	}

	public static class Input {
		public static Vector3 mousePosition;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application {
		// the folder comes from the setting JIGSAW_DATA, else the user's own application data folder
		public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("JIGSAW_DATA")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "jigsaw_puzzle")).FullName;
	}

	public static class JsonUtility {
		/// <summary>
		/// Newtonsoft also writes public properties, which Unity's JsonUtility leaves out.
		/// </summary>
		public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
		public static T FromJson<T>(string json) {
			try {
				return JsonConvert.DeserializeObject<T>(json);
			}
			catch (JsonException e) {
				throw new ArgumentException(e.Message, e);
			}
		}
	}

	// kept in a file of Application.persistentDataPath, so that they hold across runs
	public static class PlayerPrefs {
		static string file => Application.persistentDataPath + "/PlayerPrefs.json";
		static Dictionary<string, string> Read() => File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

		public static void SetString(string key, string value) {
			Dictionary<string, string> prefs = Read();
			prefs[key] = value;
			File.WriteAllText(file, JsonConvert.SerializeObject(prefs, Formatting.Indented));
		}
		public static void SetInt(string key, int value) => SetString(key, value.ToString());
		public static int GetInt(string key, int defaultValue) => Read().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
	}

	// finds the file under the Resources folder shipped beside the program
	public static class Resources {
		public static T Load<T>(string path) where T : Object, new() {
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			// this gives an empty object named by the path, with none of the file's content, while
			// Unity loads the asset itself.
			return Directory.Exists(folder) && Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length > 0 ? new T { name = path } : null;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
		public Color color;
	}
	public class Image : Component {
		public Color color;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// the host loads it at the start of the next frame
		public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
	}
}

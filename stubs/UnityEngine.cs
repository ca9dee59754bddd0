// Stand-in for the Unity engine: only the UnityEngine members the game's scripts call, written from
// those callers. It keeps a scene of GameObjects, runs Awake when an object first becomes active and
// Start/Update on each frame of PlayerLoop.RunFrame, copies prefabs with their own children, and keeps
// PlayerPrefs in a plain file in the working directory. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool m_bDestroyed;

		// True while the object is alive.
		public static implicit operator bool(Object obj)
		{
			return obj != null && !obj.m_bDestroyed;
		}

		/// <summary>
		/// Destroys at once, not at the end of the frame as Unity does, and calls no OnDestroy. A
		/// destroyed component only turns false and stays in its object's list, so GetComponent
		/// still returns it, unlike Unity.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null)
			{
				obj.m_bDestroyed = true;
				return;
			}
			go.transform.parent = null;
			foreach (GameObject each in go.Tree())
			{
				each.m_bDestroyed = true;
				each.m_Components.ForEach(c => c.m_bDestroyed = true);
				GameObject.s_All.Remove(each);
			}
		}

		// A copy of the prefab with its own children; component fields that point into the prefab
		// point into the copy. The copy is awoken once it is whole.
		public static GameObject Instantiate(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = Copy(original, map);
			foreach (object obj in map.Values)
			{
				if (obj is Component && !(obj is Transform))
				{
					Remap(obj, map);
				}
			}
			copy.name = original.name + "(Clone)";
			copy.Activate();
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(original.name);
			go.layer = original.layer;
			go.m_bActive = original.m_bActive;
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localScale = original.transform.localScale;
			map[original] = go;
			map[original.transform] = go.transform;
			foreach (Component c in original.m_Components.Skip(1))
			{
				Component clone = (Component)c.MemberwiseClone();
				go.m_Components.Add(clone);
				map[c] = clone;
				if (clone is MonoBehaviour)
				{
					PlayerLoop.s_Behaviours.Add((MonoBehaviour)clone);
				}
			}
			foreach (Transform child in original.transform.m_Children)
			{
				Transform t = Copy(child.gameObject, map).transform;
				t.m_Parent = go.transform;
				go.transform.m_Children.Add(t);
			}
			return go;
		}

		static void Remap(object obj, Dictionary<object, object> map)
		{
			for (Type type = obj.GetType(); type != typeof(Object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(obj);
					if (value is Array)
					{
						Array array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++)
						{
							array.SetValue(Mapped(array.GetValue(i), map), i);
						}
						field.SetValue(obj, array);
					}
					else if (value is IList)
					{
						IList list = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in (IList)value)
						{
							list.Add(Mapped(item, map));
						}
						field.SetValue(obj, list);
					}
					else
					{
						field.SetValue(obj, Mapped(value, map));
					}
				}
			}
		}

		static object Mapped(object value, Dictionary<object, object> map)
		{
			object copy;
			return value != null && map.TryGetValue(value, out copy) ? copy : value;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_All = new List<GameObject>();
		internal List<Component> m_Components = new List<Component>();
		internal bool m_bActive = true;
		public int layer;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			m_Components.Add(new Transform { gameObject = this });
			s_All.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)m_Components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_bActive; }
		}

		public bool activeInHierarchy
		{
			get { return m_bActive && !m_bDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public static GameObject Find(string name)
		{
			return s_All.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		/// <summary>
		/// Calls no OnEnable or OnDisable, unlike Unity; it only runs Awake for behaviours that are
		/// newly active.
		/// </summary>
		public void SetActive(bool value)
		{
			m_bActive = value;
			Activate();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			m_Components.Add(component);
			if (component is MonoBehaviour)
			{
				PlayerLoop.s_Behaviours.Add(component as MonoBehaviour);
			}
			Activate();
			return component;
		}

		public T GetComponent<T>()
		{
			return m_Components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		// Active objects only, as Unity's default.
		public T[] GetComponentsInChildren<T>()
		{
			return Tree().Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components.OfType<T>()).ToArray();
		}

		/// <summary>
		/// A message that no behaviour handles does nothing here, whereas Unity's default
		/// SendMessage logs an error when there is no receiver.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour behaviour in m_Components.OfType<MonoBehaviour>().ToArray())
			{
				behaviour.Call(methodName);
			}
		}

		// This object and its descendants, in hierarchy order.
		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in transform.m_Children.ToArray())
			{
				foreach (GameObject go in child.gameObject.Tree())
				{
					yield return go;
				}
			}
		}

		// Awake runs once, when an object is first active in the hierarchy.
		internal void Activate()
		{
			foreach (GameObject go in Tree().Where(go => go.activeInHierarchy).ToArray())
			{
				foreach (MonoBehaviour behaviour in go.m_Components.OfType<MonoBehaviour>().Where(b => !b.m_bAwoken).ToArray())
				{
					behaviour.m_bAwoken = true;
					behaviour.Call("Awake");
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObject.GetComponentsInChildren<T>();
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> m_Children = new List<Transform>();
		internal Transform m_Parent;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			// Keeps localPosition, so the world position moves with the new parent; Unity's parent
			// setter keeps the world position instead.
			set
			{
				if (m_Parent != null)
				{
					m_Parent.m_Children.Remove(this);
				}
				m_Parent = value;
				if (value != null)
				{
					value.m_Children.Add(this);
				}
				gameObject.Activate();
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		// A path of child names, such as "Center/Btns/Close".
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.m_Children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool m_bAwoken;
		internal bool m_bStarted;

		// Unity calls its messages whether they are public or private, declared here or in a base class.
		internal void Call(string methodName)
		{
			for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null)
				{
					try
					{
						method.Invoke(this, null);
					}
					catch (TargetInvocationException e)
					{
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
					return;
				}
			}
		}
	}

	// The engine's frame: Start once, then Update, on every awake and active behaviour.
	public static class PlayerLoop
	{
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

		public static void RunFrame()
		{
			s_Behaviours.RemoveAll(b => !b);
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (!behaviour || !behaviour.m_bAwoken || !behaviour.gameObject.activeInHierarchy)
				{
					continue;
				}
				if (!behaviour.m_bStarted)
				{
					behaviour.m_bStarted = true;
					behaviour.Call("Start");
				}
				behaviour.Call("Update");
			}
			Input.s_KeyDown = KeyCode.None;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0);
		public static readonly Vector3 one = new Vector3(1, 1, 1);

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// t is not clamped here, so t = 2 from 0 to 1 gives 2, where Unity's Lerp clamps to 1.
		/// </summary>
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public static class LayerMask
	{
		static Dictionary<string, int> s_Layers = new Dictionary<string, int> { { "Default", 0 }, { "UI", 5 } };

		// Built-in layers keep Unity's numbers; each new name takes the next user layer, from 8.
		public static int NameToLayer(string layerName)
		{
			if (!s_Layers.ContainsKey(layerName))
			{
				s_Layers[layerName] = 6 + s_Layers.Count;
			}
			return s_Layers[layerName];
		}
	}

	// Kept as "key=value" lines in PlayerPrefs.txt in the working directory, so it can be prepared by hand.
	public static class PlayerPrefs
	{
		const string FILE = "PlayerPrefs.txt";
		static Dictionary<string, int> s_Values;

		static Dictionary<string, int> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = File.Exists(FILE) ? File.ReadAllLines(FILE).Where(l => l.Contains('=')).ToDictionary(l => l.Split('=')[0].Trim(), l => int.Parse(l.Split('=')[1])) : new Dictionary<string, int>();
				}
				return s_Values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		/// <summary>
		/// Each SetInt rewrites the whole file at once, while Unity writes prefs to disk on Save or
		/// on quit.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			File.WriteAllLines(FILE, Values.Select(p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll()
		{
			Values.Clear();
			File.WriteAllLines(FILE, new string[0]);
		}
	}

	public static class Application
	{
		public static bool isQuitting { get; private set; }

		/// <summary>
		/// Only raises isQuitting, which Unity does not have; Unity's Quit closes the player.
		/// </summary>
		public static void Quit()
		{
			isQuitting = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;

		public void Play()
		{
			Debug.Log("play " + clip.name);
		}
	}

	// Prefabs are the ones the host adds; text assets are the files under Resources/ beside the build
	// output; a sound is a blank clip, as there is no art.
	public static class Resources
	{
		static Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

		public static void Add(string path, Object asset)
		{
			s_Assets[path] = asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			Object asset;
			if (!s_Assets.TryGetValue(path, out asset) && typeof(T) == typeof(TextAsset))
			{
				string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				asset = file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) };
			}
			else if (asset == null && typeof(T) == typeof(AudioClip))
			{
				asset = new AudioClip { name = Path.GetFileName(path) };
			}
			return asset as T;
		}
	}

	public enum KeyCode
	{
		None,
		Escape,
	}

	public static class Input
	{
		internal static KeyCode s_KeyDown;

		// The host's key press, held until the end of the next frame.
		public static void PressKey(KeyCode key)
		{
			s_KeyDown = key;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeyDown == key;
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 1/30 s, whereas Unity measures each frame. A 0.25 s tween therefore ends on its
		/// 8th frame: after 7 frames it stands at about 0.93, and the 8th is clamped to 1.
		/// </summary>
		public static float deltaTime = 1f / 30f;
	}
}

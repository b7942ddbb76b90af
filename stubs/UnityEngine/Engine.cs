/*
 * UnityEngine stand-in. The real engine (Unity 4 era) can't be had here, so this folder holds a
 * plain replacement with only the types and members the game's scripts call: objects, prefab
 * cloning, the frame loop, 2D transforms, box overlaps, input fed by the host, PlayerPrefs in a
 * file, Resources from a folder, WWW over HTTP and a printing Java bridge. It draws nothing and is
 * no physics engine: physics is the few overlap rules in Physics.cs. Host holds the few members
 * outside Unity's names that the start program and the tests use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Engine-internal state that Instantiate does not copy.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	internal class NoClone : Attribute { }

	public class Object
	{
		[NoClone] public string name = "";
		[NoClone] internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		/// <summary>
		/// Casts to GameObject, so any other Object throws here, unlike Unity, whose Instantiate
		/// also copies a lone component along with its object.
		/// </summary>
		public static Object Instantiate(Object original) => Host.Clone((GameObject)original);

		public static void Destroy(Object o)
		{
			// Destruction takes effect at once in this stub, where Unity waits until the end of
			// the current frame's update loop.
			if (!o) return;
			if (o is GameObject g) g.DestroyTree();
			else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); Host.Forget(c); }
			else o.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.persistent = true;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool persistent;
		internal bool asset;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			asset = Host.buildingAsset > 0;
			transform = new Transform();
			Attach(transform);
			if (!asset) Host.objects.Add(this);
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t);
			Attach(c);
			if (!asset) Host.Register(c);
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components) if (c is T t) return t;
			return null;
		}

		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			activeSelfFlag = value;
			// Only Awake is flushed on activation; OnEnable, which Unity calls, is never called.
			if (value) Host.FlushAwake();
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Collider2D collider2D => GetComponent<Collider2D>();

		/// <summary>
		/// Matches the whole name only, so a path with slashes finds nothing, unlike Unity's Find.
		/// </summary>
		public static GameObject Find(string name) =>
			Host.objects.FirstOrDefault(g => g && !g.asset && g.activeInHierarchy && g.name == name);

		internal void DestroyTree()
		{
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
			if (transform.parent != null) transform.parent.children.Remove(transform);
			foreach (Component c in components) { c.destroyed = true; Host.Forget(c); }
			destroyed = true;
		}
	}

	public class Component : Object
	{
		[NoClone] GameObject owner;
		public GameObject gameObject { get => owner; internal set { owner = value; name = value.name; } }
		public Transform transform => gameObject.transform;
		public Renderer renderer => gameObject.renderer;
		public Collider2D collider2D => gameObject.collider2D;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NoClone] internal bool awoken, started;
		[NoClone] internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();
		[NoClone] internal readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext()) coroutines.Add(routine);
		}

		public void Invoke(string methodName, float time) => invokes.Add(new KeyValuePair<string, float>(methodName, time));

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Calls a script method found by name, the most derived declaration first.</summary>
		internal void Call(string method, params object[] args)
		{
			if (!methods.TryGetValue((GetType(), method), out MethodInfo m))
			{
				for (Type t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
						null, args.Select(a => a.GetType()).ToArray(), null);
				methods[(GetType(), method)] = m;
			}
			if (m == null) return;
			try { m.Invoke(this, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
		}

		/// <summary>As in Unity, a script's exception is logged and the frame goes on.</summary>
		internal static void LogException(Exception e) => Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

		internal void StepCoroutines()
		{
			foreach (IEnumerator r in coroutines.ToArray())
			{
				// Only an unfinished WWW holds a coroutine back; any other yielded value resumes
				// it on the next frame, whereas Unity also waits out timed yield instructions.
				if (r.Current is WWW w && !w.isDone)
				{
					if (!Host.waitForDownloads) continue;
					w.Wait();
				}
				bool more;
				try { more = r.MoveNext(); }
				catch (Exception e) { LogException(e); more = false; }
				if (!more) coroutines.Remove(r);
			}
		}

		internal void StepInvokes(float dt)
		{
			for (int i = 0; i < invokes.Count; i++)
			{
				var inv = invokes[i];
				float left = inv.Value - dt;
				if (left <= 0) { invokes.RemoveAt(i--); Call(inv.Key); }
				else invokes[i] = new KeyValuePair<string, float>(inv.Key, left);
			}
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		internal float localAngle;
		public Vector3 localScale = new Vector3(1, 1, 1);
		[NoClone] internal Transform parentT;
		[NoClone] internal readonly List<Transform> children = new List<Transform>();

		public Transform root => parentT == null ? this : parentT.root;

		public Transform parent
		{
			get => parentT;
			set
			{
				Vector3 p = position;
				float a = angle;
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
				position = p;
				angle = a;
			}
		}

		static Vector2 Rot(float deg, Vector2 v)
		{
			double r = deg * Math.PI / 180;
			float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
			return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
		}

		internal Vector2 LocalToWorld(Vector2 p)
		{
			Vector2 q = (Vector2)localPosition + Rot(localAngle, new Vector2(p.x * localScale.x, p.y * localScale.y));
			return parentT == null ? q : parentT.LocalToWorld(q);
		}

		internal Vector2 WorldToLocal(Vector2 w)
		{
			Vector2 q = parentT == null ? w : parentT.WorldToLocal(w);
			q = Rot(-localAngle, q - (Vector2)localPosition);
			return new Vector2(localScale.x == 0 ? 0 : q.x / localScale.x, localScale.y == 0 ? 0 : q.y / localScale.y);
		}

		internal float angle
		{
			get => localAngle + (parentT == null ? 0 : parentT.angle);
			set => localAngle = value - (parentT == null ? 0 : parentT.angle);
		}

		public Vector3 position
		{
			get
			{
				if (parentT == null) return localPosition;
				Vector2 w = parentT.LocalToWorld(localPosition);
				return new Vector3(w.x, w.y, parentT.position.z + localPosition.z);
			}
			set
			{
				if (parentT == null) { localPosition = value; return; }
				Vector2 l = parentT.WorldToLocal(value);
				localPosition = new Vector3(l.x, l.y, value.z - parentT.position.z);
			}
		}

		public Quaternion rotation
		{
			get => new Quaternion { z = angle };
			set => angle = value.z;
		}

		/// <summary>Moves along the object's own rotated axes, without scale.</summary>
		public void Translate(Vector3 v)
		{
			Vector2 d = Rot(angle, v);
			position += new Vector3(d.x, d.y, v.z);
		}
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		/// <summary>
		/// Only the z part is applied; Unity's Rotate also turns by the x and y angles.
		/// </summary>
		public void Rotate(Vector3 e) => localAngle += e.z;
	}

	public static class Time
	{
		public static float timeScale = 1;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 960 x 640 screen, where Unity reports the real display or window size.
		/// </summary>
		public static int width => 960;
		public static int height => 640;
	}

	public static class Application
	{
		public static int targetFrameRate;
		/// <summary>
		/// Always Android here; Unity reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) => Host.pendingScene = name;
		/// <summary>
		/// Prints the link instead of opening it as Unity does.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode k) => Host.keys.Contains(k);
		public static Vector3 mousePosition => Host.mouse;
		public static bool GetMouseButtonDown(int b) => b == 0 && Host.mouseState == 1;
		/// <summary>
		/// True only in the frame of a MouseDown, since the state returns to 0 after each frame;
		/// Unity's GetMouseButton stays true for every frame the button is held.
		/// </summary>
		public static bool GetMouseButton(int b) => b == 0 && Host.mouseState == 1;
		public static bool GetMouseButtonUp(int b) => b == 0 && Host.mouseState == 2;
		/// <summary>
		/// At most one touch at a time here; Unity counts every finger on the screen.
		/// </summary>
		public static int touchCount => Host.touch.HasValue ? 1 : 0;
		public static Touch GetTouch(int i) => Host.touch.GetValueOrDefault();
	}

	/// <summary>
	/// Host-side members outside Unity's names, for the start program and the tests: scene builders,
	/// assets, input for the next frame, one frame, and a reset.
	/// </summary>
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static int buildingAsset, buildingScene;
		/// <summary>When set, a coroutine waiting on a WWW holds the frame until the download ends,
		/// so unpaced runs see the same frames every time.</summary>
		public static bool waitForDownloads;
		internal static string pendingScene;
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		internal static Vector3 mouse;
		internal static int mouseState, nextMouseState;
		static Vector3 nextMouse;
		internal static Touch? touch;
		static readonly Queue<Touch> touches = new Queue<Touch>();
		static Vector2 lastTouch;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		public static void DeclareLayer(string name, int index) => LayerMask.names[name] = index;

		/// <summary>Makes a prefab: objects made inside are assets whose scripts never run.</summary>
		public static T Asset<T>(Func<T> make)
		{
			buildingAsset++;
			try { return make(); } finally { buildingAsset--; }
		}

		/// <summary>Destroys everything, re-reads PlayerPrefs and clears the input and time scale.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) if (g && g.transform.parent == null) g.DestroyTree();
			objects.Clear(); behaviours.Clear(); colliders.Clear(); cameras.Clear(); pendingAwake.Clear();
			pendingScene = null;
			Application.loadedLevelName = "";
			Time.timeScale = 1;
			keys.Clear(); nextKeys.Clear(); mouseState = nextMouseState = 0; touch = null; touches.Clear();
			PlayerPrefs.Reload();
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject g in objects.ToArray())
				if (g && g.transform.parent == null && !g.persistent) g.DestroyTree();
			objects.RemoveAll(g => !g);
			Application.loadedLevelName = name;
			Console.WriteLine("[scene] " + name);
			buildingScene++;
			try { scenes[name](); } finally { buildingScene--; }
			FlushAwake();
		}

		public static void PressKey(KeyCode k) => nextKeys.Add(k);
		public static void MouseDown(Vector3 screen) { nextMouse = screen; nextMouseState = 1; }
		public static void MouseUp(Vector3 screen) { nextMouse = screen; nextMouseState = 2; }
		/// <summary>One finger for a coming frame, one a frame in the order fed; deltaPosition is its move since the one before.</summary>
		public static void Touch(TouchPhase phase, Vector2 screen)
		{
			touches.Enqueue(new Touch { phase = phase, position = screen, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : screen - lastTouch });
			lastTouch = screen;
		}

		internal static void Register(Component c)
		{
			if (c is Collider2D col) colliders.Add(col);
			if (c is Camera cam) cameras.Add(cam);
			if (c is MonoBehaviour m) { behaviours.Add(m); pendingAwake.Add(m); if (buildingScene == 0) FlushAwake(); }
		}

		internal static void Forget(Component c)
		{
			if (c is Collider2D col) colliders.Remove(col);
			if (c is Camera cam) cameras.Remove(cam);
			if (c is MonoBehaviour m) { behaviours.Remove(m); pendingAwake.Remove(m); }
		}

		internal static void FlushAwake()
		{
			if (buildingScene > 0) return;
			for (int i = 0; i < pendingAwake.Count; i++)
			{
				MonoBehaviour m = pendingAwake[i];
				if (!m || !m.gameObject.activeInHierarchy) continue;
				pendingAwake.RemoveAt(i--);
				m.awoken = true;
				m.Call("Awake");
			}
		}

		static bool Live(MonoBehaviour m) => m && m.enabled && m.gameObject.activeInHierarchy;

		static void Each(string method)
		{
			foreach (MonoBehaviour m in behaviours.ToArray())
			{
				if (!Live(m) || !m.awoken) continue;
				if (!m.started) { m.started = true; m.Call("Start"); if (!Live(m)) continue; }
				if (method != null) m.Call(method);
			}
		}

		/// <summary>One frame: Start, a fixed step when time runs, Update, coroutines and timers.</summary>
		public static void Frame()
		{
			keys.Clear(); keys.UnionWith(nextKeys); nextKeys.Clear();
			mouse = nextMouse; mouseState = nextMouseState; nextMouseState = 0;
			touch = touches.Count > 0 ? touches.Dequeue() : (Touch?)null;
			Each(null);
			// Exactly one FixedUpdate per frame whenever time runs, while Unity runs as many fixed
			// steps as the scaled time calls for, which may be none or several.
			if (Time.timeScale > 0)
			{
				Each("FixedUpdate");
				foreach (Rigidbody2D body in objects.ToArray().Where(g => g && g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null))
					body.Step();
			}
			Each("Update");
			foreach (MonoBehaviour m in behaviours.ToArray())
			{
				if (!Live(m)) continue;
				m.StepCoroutines();
				// Invoke timers count down by timeScale/60 each frame, as if every frame lasted
				// 1/60 s, where Unity uses the frame's real scaled time.
				m.StepInvokes(Time.timeScale / 60f);
			}
			objects.RemoveAll(g => !g);
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadScene(s);
			}
		}

		internal static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			buildingScene++;
			GameObject copy;
			try
			{
				copy = CloneTree(original, null, map);
				foreach (var pair in map) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			}
			finally { buildingScene--; }
			FlushAwake();
			return copy;
		}

		static GameObject CloneTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject c = new GameObject(g.name) { tag = g.tag, layer = g.layer, activeSelfFlag = g.activeSelfFlag };
			map[g] = c;
			map[g.transform] = c.transform;
			c.transform.localPosition = g.transform.localPosition;
			c.transform.localAngle = g.transform.localAngle;
			c.transform.localScale = g.transform.localScale;
			if (parent != null) { c.transform.parentT = parent; parent.children.Add(c.transform); }
			foreach (Component comp in g.components)
				if (!(comp is Transform)) map[comp] = c.AddComponent(comp.GetType());
			foreach (Transform child in g.transform.children) CloneTree(child.gameObject, c.transform, map);
			return c;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform) return;
			// Every instance field is copied, private ones included, unless marked NoClone or
			// readonly; Unity's Instantiate copies only serialized fields.
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NoClone)) && !f.IsInitOnly)
						f.SetValue(to, Map(f.GetValue(from), map));
		}

		static object Map(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object m) ? m : o;
				case Array a:
					Array na = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < na.Length; i++) na.SetValue(Map(a.GetValue(i), map), i);
					return na;
				case IList l when v.GetType().IsGenericType:
					IList nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) nl.Add(Map(e, map));
					return nl;
				default: return v;
			}
		}
	}
}

// Stand-in for the game engine (UnityEngine): objects, components, the transform hierarchy and
// the frame loop that runs the project's behaviours, keeping the host's rules that design.md lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		internal bool _destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return _id; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aLive = a, bLive = b;
			if (!aLive || !bLive) return !aLive && !bLive;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return _id; }
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Runtime.Destroy(obj, false); }
		public static void DestroyImmediate(Object obj) { Runtime.Destroy(obj, true); }
		public static Object Instantiate(Object original) { return Runtime.Instantiate(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Instantiate(original); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component).gameObject;
			go.transform.root.gameObject._dontDestroyOnLoad = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Runtime.scene.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go._components)
						if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	public class ScriptableObject : Object { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _isAsset, _dontDestroyOnLoad;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform._gameObject = this;
			_components.Add(transform);
			Runtime.scene.Add(this);
		}

		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public GameObject gameObject { get { return this; } }

		public void SetActive(bool value)
		{
			if (value == _activeSelf) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was != activeInHierarchy) Runtime.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return Runtime.AddComponent(this, type, true); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(); return all.Length > 0 ? all[0] : default(T); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject._components) if (c is T && !c._destroyed) list.Add((T)(object)c);
			foreach (Transform child in t) Collect(child, includeInactive, list);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			// Messages reach this object's behaviours here even when it is inactive, while Unity
			// sends no messages to inactive objects.
			foreach (Component c in _components.ToArray())
				if (c is MonoBehaviour && !c._destroyed) received |= Runtime.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored, so a broadcast with RequireReceiver that finds no
			// receiver logs nothing, unlike Unity, which logs an error.
			foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) Runtime.Call(b, methodName, null);
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool _awoken, _started;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (value == _enabled) return;
				_enabled = value;
				if (_awoken && gameObject.activeInHierarchy) Runtime.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && !_destroyed && gameObject.activeInHierarchy; } }
	}

	public sealed class Coroutine
	{
		internal IEnumerator _routine;
		internal MonoBehaviour _owner;
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { Runtime.invokes.Add(new Runtime.Invocation { owner = this, method = methodName, time = Time.time + time }); }
		public void CancelInvoke() { Runtime.invokes.RemoveAll(i => i.owner == (object)this); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// The coroutine starts even on an inactive object here, whereas Unity refuses to start
			// it and logs an error.
			Coroutine co = new Coroutine { _owner = this, _routine = routine };
			Runtime.coroutines.Add(co);
			Runtime.Step(co);
			return co;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal GameObject _go { get { return _gameObject; } }
		Transform _parent;
		readonly List<Transform> _children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position; Quaternion r = rotation;
				if (_parent != null) _parent._children.Remove(this);
				_parent = value;
				if (value != null) value._children.Add(this);
				position = p; rotation = r;
			}
		}
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return _children.Count; } }
		public int GetChildCount() { return _children.Count; }
		public Transform GetChild(int index) { return _children[index]; }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t._children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x != 0 ? l.x / s.x : 0, s.y != 0 ? l.y / s.y : 0, s.z != 0 ? l.z / s.z : 0);
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
	}

	/// <summary>The engine's inner workings: the scene, messages, activation, destruction, copies.</summary>
	internal static class Runtime
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float time; }

		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		internal static string pendingLevel;
		static bool _cloning;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

		static MethodInfo Find(Type type, string name, bool withArg)
		{
			string key = type.FullName + "." + name + (withArg ? "(1)" : "()");
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All))
					if (m.Name == name && m.GetParameters().Length == (withArg ? 1 : 0)) { found = m; break; }
			return _methods[key] = found;
		}

		/// <summary>Calls a message by name, with the argument where the method takes one.</summary>
		internal static bool Call(Component target, string name, object arg)
		{
			MethodInfo m = arg != null ? Find(target.GetType(), name, true) : null;
			if (m != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) m = null;
			object[] args = null;
			if (m != null) args = new object[] { arg };
			else m = Find(target.GetType(), name, false);
			if (m == null) return false;
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			return true;
		}

		internal static IEnumerable<Behaviour> Behaviours()
		{
			foreach (GameObject go in scene.ToArray())
				if (go.activeInHierarchy && !go._isAsset)
					foreach (Component c in go._components.ToArray())
						if (c is Behaviour && ((Behaviour)c).isActiveAndEnabled) yield return (Behaviour)c;
		}

		internal static Component AddComponent(GameObject go, Type type, bool withDefaults)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(rc.type) == null) AddComponent(go, rc.type, withDefaults);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = go;
			go._components.Add(c);
			if (withDefaults) SetDefaults(c, 0);
			if (!_cloning && go.activeInHierarchy) Awaken(c);
			return c;
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(All)) if (Serialized(f)) yield return f;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		/// <summary>Null serialized fields get the engine's defaults.</summary>
		static void SetDefaults(object target, int depth)
		{
			if (depth > 6) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(target);
				if (v == null)
				{
					if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
					else if (t == typeof(string)) v = "";
					else if (IsSerializableClass(t)) v = Activator.CreateInstance(t);
					f.SetValue(target, v);
				}
				if (v != null && IsSerializableClass(t)) SetDefaults(v, depth + 1);
			}
		}

		static void Awaken(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || c.gameObject._isAsset || c._destroyed) return;
			if (!b._awoken)
			{
				b._awoken = true;
				if (b is MonoBehaviour) Call(b, "Awake", null);
			}
			if (b.enabled && !c._destroyed && b is MonoBehaviour) Call(b, "OnEnable", null);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go._components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null || go._isAsset) continue;
				if (nowActive) Awaken(c);
				else if (b._awoken && b.enabled && b is MonoBehaviour)
				{
					Call(b, "OnDisable", null);
					coroutines.RemoveAll(co => co._owner == (object)b);
				}
			}
			foreach (Transform child in go.transform)
				if (child.gameObject._activeSelf) ActiveChanged(child.gameObject, nowActive);
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (!obj) return;
			if (!immediate) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); return; }
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				Retire(c);
				c.gameObject._components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform) Destroy(child.gameObject, true);
			foreach (Component c in go._components.ToArray()) Retire(c);
			go._destroyed = true;
			if (go.transform.parent != null) go.transform.parent = null;
			scene.Remove(go);
		}

		static void Retire(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b is MonoBehaviour && b._awoken && !c.gameObject._isAsset)
			{
				if (b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
				Call(b, "OnDestroy", null);
			}
			c._destroyed = true;
			invokes.RemoveAll(i => i.owner == (object)c);
			coroutines.RemoveAll(co => co._owner == (object)c);
		}

		/// <summary>Copies a GameObject with its children and components; references inside the copy
		/// to parts of the original point to their copies.</summary>
		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			_cloning = true;
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						foreach (FieldInfo f in Fields(pair.Key.GetType()))
							f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map, 0));
			}
			finally { _cloning = false; }
			if (copy.activeInHierarchy) ActiveChanged(copy, true);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy._activeSelf = source._activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform t = copy.transform;
			if (parent != null) { t.parent = parent; }
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (Component c in source._components)
			{
				if (c is Transform) continue;
				Component cc = AddComponent(copy, c.GetType(), false);
				if (c is Behaviour) ((Behaviour)cc).enabled = ((Behaviour)c).enabled;
				map[c] = cc;
			}
			foreach (Transform child in source.transform) CopyTree(child.gameObject, t, map);
			return copy;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v, c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(CopyValue(e, map, depth));
				return l;
			}
			if (IsSerializableClass(t) && depth < 6)
			{
				object c = Activator.CreateInstance(t);
				foreach (FieldInfo f in Fields(t)) f.SetValue(c, CopyValue(f.GetValue(v), map, depth + 1));
				return c;
			}
			return v;
		}

		/// <summary>Runs a coroutine to its next yield; one that yields a WWW waits until it is done.</summary>
		internal static void Step(Coroutine co)
		{
			// Only an unfinished WWW holds a coroutine back; any other yielded value,
			// WaitForSeconds included, resumes it on the next frame, unlike Unity, which waits out
			// the seconds.
			WWW www = co._routine.Current as WWW;
			if (www != null && !www.isDone) return;
			if (!co._routine.MoveNext()) coroutines.Remove(co);
		}

		internal static void Frame(float dt)
		{
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			StartPending();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
			}
			Broadcast("Update");
			foreach (Invocation inv in invokes.ToArray())
				if (inv.time <= Time.time && invokes.Remove(inv) && inv.owner) Call(inv.owner, inv.method, null);
			foreach (Coroutine co in coroutines.ToArray())
				if (co._owner.isActiveAndEnabled) Step(co);
			Broadcast("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here, while Unity calls it several times a frame, once for
			// each GUI event.
			Broadcast("OnGUI");
			GUI.EndFrame();
			Input.EndFrame();
			EndOfFrame();
		}

		static void Broadcast(string message)
		{
			foreach (Behaviour b in Behaviours()) if (b._started && b.isActiveAndEnabled) Call(b, message, null);
		}

		static void StartPending()
		{
			foreach (Behaviour b in Behaviours())
				if (!b._started && b is MonoBehaviour && b.isActiveAndEnabled) { b._started = true; Call(b, "Start", null); }
		}

		internal static void EndOfFrame()
		{
			while (toDestroy.Count > 0 || pendingLevel != null)
			{
				Object o = toDestroy.Count > 0 ? toDestroy[0] : null;
				if (o != null)
				{
					toDestroy.RemoveAt(0);
					Destroy(o, true);
					continue;
				}
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in scene.ToArray())
					if (go && go.transform.parent == null && !go._dontDestroyOnLoad && !go._isAsset) Destroy(go, true);
				Application.loadedLevelName = level;
				Action builder;
				if (levels.TryGetValue(level, out builder)) builder();
				else Debug.LogError("Level '" + level + "' is not registered");
			}
		}
	}

	/// <summary>The host's calls: run frames, set the screen and input, register assets and levels,
	/// press GUI labels, type into fields and run the gizmo pass.</summary>
	public static class Host
	{
		/// <summary>Empties the scene and resets time, input and the random sequence.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Runtime.scene.ToArray()) if (go.transform.parent == null) Runtime.Destroy(go, true);
			Runtime.scene.Clear(); Runtime.invokes.Clear(); Runtime.coroutines.Clear(); Runtime.toDestroy.Clear();
			Runtime.assets.Clear(); Runtime.levels.Clear(); Runtime.pendingLevel = null;
			Time.time = Time.fixedTime = Time.deltaTime = 0; Time.timeScale = 1;
			Input.Reset(); GUI.Reset(); Gizmos.Clear(); Random.Reset(); PlayerPrefs.Reload();
			Camera.current = null;
		}

		public static void Frame(float deltaTime = 1f / 30f) { Runtime.Frame(deltaTime); }
		public static void Frames(int count, float deltaTime = 1f / 30f) { for (int i = 0; i < count; i++) Frame(deltaTime); }

		public static void SetScreen(int width, int height, float dpi = 0f) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }
		public static void SetMouse(float x, float y) { Input._mouse = new Vector3(x, y, 0); }
		public static void SetMouseButton(int button, bool down) { Input._buttons[button] = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) Input._keys.Add(key); else Input._keys.Remove(key); }
		public static void SetTouches(params Touch[] touches) { Input._touches = touches; }

		/// <summary>Registers an asset (a prefab or texture) under a name; a prefab takes no part in frames.</summary>
		public static void RegisterAsset(string name, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null) MarkAsset(go);
			Runtime.assets[name] = asset;
		}
		static void MarkAsset(GameObject go)
		{
			go._isAsset = true;
			Runtime.scene.Remove(go);
			foreach (Transform child in go.transform) MarkAsset(child.gameObject);
		}

		public static void RegisterLevel(string name, Action builder) { Runtime.levels[name] = builder; }
		/// <summary>Loads a level at once, as the host does at start.</summary>
		public static void LoadLevel(string name) { Application.LoadLevel(name); Runtime.EndOfFrame(); }

		public static void PressButton(string label) { GUI._pressed.Add(label); }
		public static void TypeIntoField(string shownText, string typed) { GUI._typed[shownText] = typed; }

		/// <summary>Runs OnDrawGizmos on every active behaviour and OnDrawGizmosSelected on the named
		/// objects, with the given camera drawing.</summary>
		public static void DrawGizmos(Camera camera, params GameObject[] selected)
		{
			Camera.current = camera;
			foreach (Behaviour b in Runtime.Behaviours()) Runtime.Call(b, "OnDrawGizmos", null);
			foreach (GameObject go in selected)
				foreach (Component c in go._components.ToArray())
					if (c is MonoBehaviour) Runtime.Call(c, "OnDrawGizmosSelected", null);
		}

		public static IEnumerable<GameObject> Objects { get { return Runtime.scene.ToArray(); } }
	}
}

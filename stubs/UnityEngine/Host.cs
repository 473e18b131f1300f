// Plain stand-in for the Unity player's runtime: the frame loop that sends Unity's messages, scenes,
// coroutines, time, input, screen, persistence and logging. Host is the stand-in's own entry point:
// the start example and the tests play Unity's part through it (register scenes, run frames, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> buildOrder = new List<string>();
		internal static readonly List<SceneData> loaded = new List<SceneData>();
		static readonly List<Action> pendingScenes = new List<Action>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
		internal static SceneData building, active;
		static bool buildingPrefab;

		public static float deltaTime = 1f / 60f;
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;
		public static string DataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-standin");

		// Clears every object, scene and coroutine, and points persistence at a folder (for tests).
		public static void Reset(string dataPath)
		{
			objects.Clear(); builders.Clear(); buildOrder.Clear(); loaded.Clear(); pendingScenes.Clear();
			pendingDestroy.Clear(); coroutines.Clear(); Errors.Clear();
			building = active = null; QuitRequested = false;
			DataPath = dataPath; PlayerPrefs.Reload();
			Time.Reset(); Input.EndFrame(); Input.mousePosition = Vector3.zero;
			Physics.Reset(); GUILayout.Reset();
		}

		public static void RegisterScene(string name, Action build) { if (!builders.ContainsKey(name)) buildOrder.Add(name); builders[name] = build; }
		internal static string SceneName(int index) { return buildOrder[index]; }

		// A prefab: an object tree outside any scene, which gets no messages. OnValidate runs once it is built.
		public static GameObject Prefab(string name, Action<GameObject> build, params Type[] components)
		{
			bool was = buildingPrefab;
			buildingPrefab = true;
			GameObject go = new GameObject(name, components);
			try { if (build != null) build(go); }
			finally { buildingPrefab = was; }
			foreach (Component c in go.GetComponentsInChildren<Component>(true)) if (c is Behaviour b) Send(b, "OnValidate");
			return go;
		}

		public static IEnumerable<GameObject> Roots() { return objects.Where(g => g.transform.parent == null && g.sceneRef.IsLive).ToList(); }

		// One frame of the player loop.
		public static void Frame()
		{
			Time.Advance(deltaTime);
			List<Action> scenes = pendingScenes.ToList();
			pendingScenes.Clear();
			foreach (Action a in scenes) a();
			foreach (Behaviour b in LiveBehaviours()) if (!b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.BeginFixed();
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.EndFixed();
			}
			Broadcast("Update");
			RunCoroutines(false);
			Broadcast("LateUpdate");
			GUILayout.BeginPass();
			Broadcast("OnGUI");
			GUILayout.EndPass();
			RunCoroutines(true);
			foreach (Object d in pendingDestroy.ToList()) { pendingDestroy.Remove(d); DestroyNow(d); }
			Input.EndFrame();
		}
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void Wait(float seconds) { float end = Time.time + seconds; while (Time.time < end - 1e-4f) Frame(); }

		// The host's input for the next frame.
		public static void Key(KeyCode key) { Input.keysDown.Add(key); }
		public static void Mouse(int phase, float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0);
			if (phase == 0) { Input.mouseDown = true; Input.mouseHeld = true; }
			else if (phase == 2) { Input.mouseUp = true; Input.mouseHeld = false; }
		}
		/// <summary>
		/// The given touches last only for the next frame, because Input.EndFrame empties them,
		/// unlike Unity, which keeps reporting a touch for as long as the finger stays down.
		/// </summary>
		public static void Touches(params Vector2[] points) { Input.touches0 = points.Select(p => new Touch { position = p }).ToArray(); }
		public static void Gui(string label, string text = null) { GUILayout.Press(label, text); }
		public static IEnumerable<string> GuiDrawn { get { return GUILayout.drawn; } }
		public static void ApplicationPause(bool paused) { foreach (Behaviour b in LiveBehaviours()) if (b.isActiveAndEnabled) Send(b, "OnApplicationPause", paused); }

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => g.sceneRef.IsLive).ToList(); }
		static List<Behaviour> LiveBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject g in objects.ToList())
				if (g.sceneRef.IsLive && g.activeInHierarchy)
					foreach (Component c in g.components) if (c is Behaviour b) list.Add(b);
			return list;
		}
		static void Broadcast(string message)
		{
			foreach (Behaviour b in LiveBehaviours())
				if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, message);
		}

		internal static Scene NewObjectScene()
		{
			if (buildingPrefab) return default(Scene);
			return new Scene { data = building ?? active ?? loaded.FirstOrDefault() };
		}
		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void MoveToScene(GameObject go, Scene scene)
		{
			go.sceneRef = scene;
			foreach (Transform t in go.transform.children) MoveToScene(t.gameObject, scene);
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool all)
		{
			foreach (GameObject g in objects.ToList())
			{
				if (!all && !(g.sceneRef.IsLive && g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.components.ToList()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		// Unity's messages.
		internal static void Send(Behaviour b, string name, object arg = null)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
		static MethodInfo Method(Type type, string name)
		{
			var key = Tuple.Create(type, name);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo m = null;
			for (Type t = type; t != null && m == null && t != typeof(Behaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsAbstract);
			return methods[key] = m;
		}

		internal static void Awaken(Component c)
		{
			if (!(c is Behaviour b) || b.destroyed) return;
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.enabled && !b.enabledSent && b.go.activeInHierarchy && !b.destroyed) { b.enabledSent = true; Send(b, "OnEnable"); }
		}
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy || !go.sceneRef.IsLive) return;
			foreach (Component c in go.components.ToList()) if (go.activeInHierarchy) Awaken(c);
			foreach (Transform t in go.transform.children.ToList()) Activate(t.gameObject);
		}
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToList())
				if (c is Behaviour b && b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
			coroutines.RemoveAll(r => r.owner.go == go);
			foreach (Transform t in go.transform.children.ToList()) Deactivate(t.gameObject);
		}

		internal static void Destroy(Object obj)
		{
			if ((object)obj == null) return;
			pendingDestroy.Add(obj);
		}
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy && go.sceneRef.IsLive) Deactivate(go);
				DestroyTree(go);
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is Behaviour b)
				{
					if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
					if (b.awoken) Send(b, "OnDestroy");
					coroutines.RemoveAll(r => r.owner == b);
				}
				c.go.components.Remove(c);
				c.destroyed = true;
			}
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToList()) DestroyTree(t.gameObject);
			foreach (Component c in go.components.ToList())
				if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		// Scenes: a load or unload completes on the next frame.
		internal static void QueueLoad(string name, LoadSceneMode mode)
		{
			if (!builders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
			pendingScenes.Add(() => LoadNow(name, mode));
		}
		static void LoadNow(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) foreach (SceneData s in loaded.ToList()) UnloadNow(s);
			SceneData data = new SceneData { name = name };
			loaded.Add(data);
			if (mode == LoadSceneMode.Single || active == null) active = data;
			building = data;
			try { builders[name](); }
			finally { building = null; }
			data.loaded = true;
			List<GameObject> mine = objects.Where(g => g.sceneRef.data == data).ToList();
			foreach (GameObject g in mine) foreach (Component c in g.components.ToList()) if (c is Behaviour b) Send(b, "OnValidate");
			foreach (GameObject g in mine.Where(g => g.transform.parent == null)) Activate(g);
		}
		internal static AsyncOperation QueueUnload(SceneData data)
		{
			AsyncOperation op = new AsyncOperation();
			pendingScenes.Add(() => { UnloadNow(data); op.isDone = true; });
			return op;
		}
		static void UnloadNow(SceneData data)
		{
			foreach (GameObject g in objects.Where(g => g.sceneRef.data == data && g.transform.parent == null).ToList()) DestroyNow(g);
			data.loaded = false;
			loaded.Remove(data);
			if (active == data) active = loaded.FirstOrDefault();
		}

		// Coroutines.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}
		static void Step(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (!more) { c.stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waiting = cur;
				c.frame = Time.frameCount;
				if (cur is WaitForSeconds ws) c.resumeAt = Time.time + ws.seconds;
				return;
			}
			c.done = true;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done || c.owner.destroyed || !c.owner.go.activeInHierarchy) continue;
				if (Ready(c, endOfFrame)) Step(c);
			}
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
		}
		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waiting;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeAt - 1e-5f;
			return Time.frameCount > c.frame;
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal int frame;
		internal float resumeAt;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		static float frameDelta;
		static bool inFixed;
		public static float time { get; private set; }
		public static float fixedTime { get; private set; }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
		/// <summary>
		/// This returns the delta after timeScale was applied, unlike Unity, where
		/// unscaledDeltaTime does not depend on timeScale.
		/// </summary>
		public static float unscaledDeltaTime { get { return frameDelta; } }
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 1f / 3f;
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }
		internal static void Advance(float dt) { frameDelta = Mathf.Min(dt, maximumDeltaTime) * timeScale; time += frameDelta; frameCount++; }
		internal static void BeginFixed() { inFixed = true; fixedTime += fixedDeltaTime; }
		internal static void EndFixed() { inFixed = false; }
		internal static void Reset() { time = fixedTime = frameDelta = 0; frameCount = 0; timeScale = 1; maximumDeltaTime = 1f / 3f; inFixed = false; }
	}

	public enum KeyCode
	{
		Escape = 27, B = 98, D = 100, O = 111, Q = 113, S = 115, T = 116, X = 120, Z = 122
	}
	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool mouseDown, mouseHeld, mouseUp;
		internal static Touch[] touches0 = new Touch[0];
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		/// <summary>
		/// Only button 0 is ever reported as pressed, unlike Unity, which also reports buttons 1
		/// and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && (mouseHeld || mouseUp); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static int touchCount { get { return touches0.Length; } }
		public static Touch GetTouch(int index) { return touches0[index]; }
		internal static void EndFrame() { keysDown.Clear(); mouseDown = mouseUp = false; touches0 = new Touch[0]; }
	}

	public sealed class SleepTimeout { public const int NeverSleep = -1; }
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 160;
		public static int sleepTimeout;
		/// <summary>
		/// The fullscreen argument is ignored and the new size applies at once, unlike Unity, which
		/// also sets the fullscreen mode.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}

	public static class Application
	{
		/// <summary>
		/// These are fixed values here, unlike Unity, where isEditor is true inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		// Stand-in only: the device the player runs on, set by the host or a test.
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static int targetFrameRate = -1;
		public static string persistentDataPath { get { Directory.CreateDirectory(Host.DataPath); return Host.DataPath; } }
		/// <summary>
		/// Only a flag is set and frames go on running, unlike Unity's player, which shuts down.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
		public static float shadowDistance = 40;
	}

	public interface ILogger { bool logEnabled { get; set; } }
	public static class Debug
	{
		class Logger : ILogger { public bool logEnabled { get; set; } = true; }
		public static ILogger logger { get; } = new Logger();
		/// <summary>
		/// This is fixed to false, unlike Unity, where it is true in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		/// <summary>
		/// This writes nothing, unlike Unity, which writes the message to the console and the log.
		/// </summary>
		public static void Log(object message) { }
		/// <summary>
		/// Besides printing the error, this records it in Host.Errors so that tests can read it.
		/// </summary>
		public static void LogError(object message) { Host.Errors.Add(message + ""); Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { LogError(e); }
	}

	// PlayerPrefs kept in one file under Host.DataPath.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs == null)
					prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return prefs;
			}
		}
		internal static void Reload() { prefs = null; }
		/// <summary>
		/// Each change is written to the file at once, unlike Unity, which keeps changes in memory
		/// until Save or quit.
		/// </summary>
		static void Set(string key, string value) { Prefs[key] = value; Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs)); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key) { return Prefs.TryGetValue(key, out string v) ? v : ""; }
	}

	// Public fields of [Serializable] structs and classes, as Unity's JsonUtility writes them.
	public static class JsonUtility
	{
		/// <summary>
		/// The serializer also writes public properties and skips private fields, unlike Unity's
		/// JsonUtility, which writes serializable fields, including private ones marked
		/// SerializeField, and ignores properties.
		/// </summary>
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options); }
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}

	// IMGUI: a button is pressed, or a field typed into, by the host; what was drawn is kept.
	public class GUILayoutOption { }
	public static class GUILayout
	{
		static string pressed, typed, lastLabel;
		static bool pressUsed;
		internal static List<string> drawn = new List<string>();
		static List<string> drawing = new List<string>();
		internal static void Press(string label, string text) { pressed = label; typed = text; pressUsed = false; }
		internal static void BeginPass() { drawing = new List<string>(); lastLabel = null; }
		internal static void EndPass() { drawn = drawing; if (pressUsed) pressed = null; }
		internal static void Reset() { pressed = typed = null; drawn.Clear(); }
		public static bool Button(string text, params GUILayoutOption[] options)
		{
			drawing.Add("[" + text + "]");
			if (pressed != text || typed != null) return false;
			pressUsed = true;
			return true;
		}
		public static void Label(string text, params GUILayoutOption[] options) { drawing.Add(text); lastLabel = text; }
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			// The label is matched without its surrounding spaces (the example's commands cannot type a trailing one).
			if (pressed != null && lastLabel != null && pressed.Trim() == lastLabel.Trim() && typed != null) { text = typed; pressUsed = true; }
			drawing.Add("{" + text + "}");
			return text;
		}
		/// <summary>
		/// The layout calls do nothing, and MaxWidth carries no width, so no layout or size is
		/// worked out, unlike Unity's IMGUI.
		/// </summary>
		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption(); }
	}
}

namespace UnityEngine.SceneManagement
{
	internal class SceneData
	{
		public string name;
		public bool loaded;
	}

	public struct Scene
	{
		internal SceneData data;
		internal bool IsLive { get { return data != null && data.loaded; } }
		public bool isLoaded { get { return IsLive; } }
		public bool IsValid() { return data != null; }
		public int rootCount { get { SceneData d = data; return Host.Roots().Count(g => g.sceneRef.data == d); } }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static Scene GetSceneByName(string name) { return new Scene { data = Host.loaded.FirstOrDefault(s => s.name == name) }; }
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Host.QueueLoad(sceneName, mode); }
		public static void LoadScene(int sceneBuildIndex) { Host.QueueLoad(Host.SceneName(sceneBuildIndex), LoadSceneMode.Single); }
		public static AsyncOperation UnloadSceneAsync(string sceneName) { Scene scene = GetSceneByName(sceneName); return scene.isLoaded ? Host.QueueUnload(scene.data) : null; }
	}
}

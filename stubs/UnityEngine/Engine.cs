// Stand-in for Unity's player loop and engine services: Time, Input, KeyCode, Cursor, Screen, QualitySettings,
// Application, Debug, Resources/TextAsset. Not Unity: EngineLoop is what a host calls to run simulated frames,
// and a few setters (marked "Not Unity") let the host feed input and register resources.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs simulated frames for a host and holds the engine's registries of objects, behaviours,
    /// coroutines, invokes, pending destroys, bodies and colliders. Frame advances Time by
    /// FrameStep, starts new behaviours, then sends FixedUpdate, steps physics, sends Update,
    /// resumes coroutines, runs invokes, sends LateUpdate, resumes end-of-frame coroutines,
    /// destroys what is due, prunes destroyed entries and ends the input frame. Reset clears the
    /// registries and restores time, input, resources, screen, quality and cursor; UnloadScene
    /// destroys root objects not marked to stay.
    /// </summary>
    public static class EngineLoop
    {
        internal sealed class Invocation { public MonoBehaviour Target; public string Method; public float Due, Rate; public bool Cancelled; }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Rigidbody> s_Rigidbodies = new List<Rigidbody>();
        internal static readonly List<Collider> s_Colliders = new List<Collider>();

        public static float FrameStep = 1f / 60f;

        public static void Frame()
        {
            Time.Advance(FrameStep);
            bool any;
            int guard = 0;
            do
            {
                any = false;
                foreach (var b in s_Behaviours.ToArray())
                    if (b.m_Live && !b.m_Started && !b.m_Destroyed) { b.m_Started = true; any = true; Messages.Send(b, "Start"); }
            } while (any && ++guard < 100);

            // FixedUpdate and the physics step run exactly once per frame here, with the frame's
            // scaled delta as the step, even at timeScale 0; Unity runs FixedUpdate zero or more
            // times a frame at a fixed step, and none at timeScale 0.
            Time.fixedDeltaTime = Time.deltaTime;
            Send("FixedUpdate");
            Physics.Simulate(Time.fixedDeltaTime);
            Send("Update");
            ResumeCoroutines();
            RunInvokes();
            Send("LateUpdate");
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && co.m_Wait is WaitForEndOfFrame) { co.m_Wait = null; Coroutine.Step(co); }
            ProcessDestroyQueue();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Rigidbodies.RemoveAll(r => r.m_Destroyed);
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_Invokes.RemoveAll(i => i.Cancelled);
            Input.EndFrame();
        }

        static void Send(string message)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_Live && b.m_Started && !b.m_Destroyed) Messages.Send(b, message);
        }

        static void ResumeCoroutines()
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_WaitFrame >= Time.frameCount) continue;
                object w = co.m_Wait;
                if (w is WaitForEndOfFrame) continue;
                if (w is Coroutine c && !c.m_Done) continue;
                if (w is WaitForSeconds && Time.time < co.m_ResumeAt) continue;
                co.m_Wait = null;
                Coroutine.Step(co);
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.Cancelled || Time.time < inv.Due) continue;
                if (inv.Target.m_Destroyed) { inv.Cancelled = true; continue; }
                if (inv.Rate > 0f) inv.Due += inv.Rate; else inv.Cancelled = true;
                MethodInfo m = Messages.Find(inv.Target.GetType(), inv.Method, false);
                if (m == null || m.GetParameters().Length != 0)
                    Debug.LogError("Trying to Invoke method: " + inv.Target.GetType().Name + "." + inv.Method + " couldn't be called.");
                else
                    Messages.Send(inv.Target, inv.Method);
            }
        }

        static void ProcessDestroyQueue()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var due = new List<Object>();
                for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
                    if (s_DestroyQueue[i].Value <= Time.time) { due.Add(s_DestroyQueue[i].Key); s_DestroyQueue.RemoveAt(i); }
                if (due.Count == 0) return;
                due.Reverse();
                foreach (var o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_Destroyed) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.m_Live) { mb.m_Live = false; Messages.Send(mb, "OnDisable"); }
                    if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                    mb.CancelInvoke();
                }
                if (!(c.m_GameObject is null)) c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else o.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            var list = new List<GameObject>();
            root.CollectTree(list, false);
            foreach (var go in list)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb.m_Live) { mb.m_Live = false; Messages.Send(mb, "OnDisable"); }
                    }
            foreach (var go in list)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
            Transform rt = root.transform;
            if (!(rt.m_Parent is null)) { rt.m_Parent.m_Children.Remove(rt); rt.m_Parent = null; }
            foreach (var go in list)
            {
                foreach (var c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
                }
                go.m_Destroyed = true;
            }
        }

        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed)
                    foreach (var c in go.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
            foreach (var go in s_Objects)
            {
                foreach (var c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            foreach (var co in s_Coroutines) co.m_Done = true;
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
            s_Rigidbodies.Clear(); s_Colliders.Clear();
            Time.ResetTime();
            Input.Clear();
            Resources.Clear();
            Screen.SetResolution(1920, 1080, true);
            QualitySettings.SetQualityLevel(5);
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        public static void UnloadScene()
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent is null && !go.m_DontDestroy) DestroyGameObject(go);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Rigidbodies.RemoveAll(r => r.m_Destroyed);
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_Invokes.RemoveAll(i => i.Cancelled || i.Target.m_Destroyed);
        }

        public static void Deliver(Action action)
        {
            try { action(); }
            catch (Exception ex) { LogException(ex); }
        }

        internal static void LogException(Exception ex)
        {
            Application.CallLog(ex.GetType().Name + ": " + ex.Message, ex.StackTrace ?? "", LogType.Exception);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        static float s_TimeScale = 1f;
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { if (value < 0f) throw new ArgumentException("Time.timeScale can't be negative"); s_TimeScale = value; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            // This grows by the simulated step, not by wall-clock time as in Unity, so it stands
            // still between calls to Frame.
            realtimeSinceStartup += step;
            unscaledTime += step;
            unscaledDeltaTime = step;
            deltaTime = step * s_TimeScale;
            time += deltaTime;
        }
        internal static void ResetTime()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311,
        RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(),
            s_Up = new HashSet<KeyCode>(), s_ReleaseNext = new HashSet<KeyCode>();
        static float s_Dx, s_Dy;

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get; set; } = new Vector3(960f, 540f, 0f);

        /// <summary>
        /// Unity smooths keyboard axes over time; here GetAxis gives the raw value, so it jumps
        /// straight between -1, 0 and 1, and the scroll wheel always reads 0.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return s_Dx;
                case "Mouse Y": return s_Dy;
                case "Mouse ScrollWheel": return 0f;
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
                case "Jump": return GetKey(KeyCode.Space) ? 1f : 0f;
                case "Fire1": return GetKey(KeyCode.Mouse0) || GetKey(KeyCode.LeftControl) ? 1f : 0f;
                case "Fire2": return GetKey(KeyCode.Mouse1) || GetKey(KeyCode.LeftAlt) ? 1f : 0f;
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        // Not Unity: what the host sets for the coming frame.
        public static void Press(KeyCode key) { s_Down.Add(key); s_Held.Add(key); s_ReleaseNext.Add(key); }
        public static void Hold(KeyCode key) { if (s_Held.Add(key)) s_Down.Add(key); s_ReleaseNext.Remove(key); }
        public static void Release(KeyCode key) { if (s_Held.Remove(key)) s_Up.Add(key); s_ReleaseNext.Remove(key); }
        public static void SetMouseDelta(float dx, float dy) { s_Dx = dx; s_Dy = dy; mousePosition += new Vector3(dx, dy, 0f); }
        public static void PressMouseButton(int button) { Press(KeyCode.Mouse0 + button); }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (var k in s_ReleaseNext) if (s_Held.Remove(k)) s_Up.Add(k);
            s_ReleaseNext.Clear();
            s_Dx = s_Dy = 0f;
        }
        internal static void Clear()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_ReleaseNext.Clear();
            s_Dx = s_Dy = 0f;
            mousePosition = new Vector3(960f, 540f, 0f);
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1 }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Fixed values: Unity reports the display's actual current mode and supported modes, while
        /// this stub always gives 1920 x 1080 at 60 Hz and the same five sizes.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }
        public static Resolution[] resolutions
        {
            get
            {
                return new[] { R(1024, 768), R(1280, 720), R(1366, 768), R(1600, 900), R(1920, 1080) };
            }
        }
        static Resolution R(int w, int h) { return new Resolution { width = w, height = h, refreshRate = 60 }; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    public static class QualitySettings
    {
        static int s_Level = 5;
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Math.Max(0, Math.Min(index, names.Length - 1)); }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        // Not Unity: what the game asks of the host.
        public static event Action<string> URLOpened;
        public static event Action QuitRequested;
        public static event Action<string> LevelLoadRequested;

        // Settable by the host (not Unity).
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "CloneDrone");

        public static void OpenURL(string url) { URLOpened?.Invoke(url); }
        public static void Quit() { QuitRequested?.Invoke(); }
        public static void LoadLevel(string name) { LevelLoadRequested?.Invoke(name); }

        [ThreadStatic] static bool s_InLog;
        internal static void CallLog(string condition, string stackTrace, LogType type)
        {
            if (s_InLog) return;
            s_InLog = true;
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch { }
            finally { s_InLog = false; }
        }
    }

    public static class Debug
    {
        static string Trace() { return new StackTrace(2, false).ToString(); }
        static string Str(object message) { return message == null ? "Null" : message.ToString(); }
        /// <summary>
        /// Unlike Unity, nothing is written to a console or log file; the message only reaches
        /// logMessageReceived handlers.
        /// </summary>
        public static void Log(object message) { Application.CallLog(Str(message), Trace(), LogType.Log); }
        public static void LogWarning(object message) { Application.CallLog(Str(message), Trace(), LogType.Warning); }
        public static void LogError(object message) { Application.CallLog(Str(message), Trace(), LogType.Error); }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;
        string m_Text;
        internal TextAsset(string text, byte[] bytes) { m_Text = text; m_Bytes = bytes; }
        public string text { get { return m_Text; } }
        public override string ToString() { return m_Text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> s_Loaded = new Dictionary<string, TextAsset>();
        // Not Unity: the folder the text assets are read from, and objects the host registers under a path.
        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static void Register(string path, Object obj) { s_Registered[path] = obj; }
        // Not Unity: asked for an asset that is neither registered nor a file (the host makes silent clips this way).
        public static Func<string, Object> Missing;
        internal static void Clear() { s_Registered.Clear(); s_Loaded.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance;
            if (s_Registered.TryGetValue(path, out var o) && o)
            {
                if (t.IsInstanceOfType(o)) return o;
                GameObject go = o as GameObject ?? (o as Component)?.gameObject;
                if (!(go is null))
                {
                    if (t == typeof(GameObject)) return go;
                    if (typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
                }
                return null;
            }
            // Only text assets are read from disk; any other type comes only from registration or
            // the Missing callback, while Unity loads every asset kind from its Resources folders.
            if (!t.IsAssignableFrom(typeof(TextAsset))) return loadMissing(path, t);
            if (s_Loaded.TryGetValue(path, out var cached)) return cached;
            string full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return loadMissing(path, t);
            string found = null;
            foreach (var f in Directory.GetFiles(dir))
            {
                string fn = Path.GetFileName(f);
                if (fn.EndsWith(".meta")) continue;
                // A name given with its extension also matches here, while Unity's Resources.Load
                // expects the path without one.
                if (fn == file || Path.GetFileNameWithoutExtension(fn) == file) { found = f; break; }
            }
            if (found == null) return loadMissing(path, t);
            var asset = new TextAsset(File.ReadAllText(found), File.ReadAllBytes(found)) { name = file };
            s_Loaded[path] = asset;
            return asset;
        }
        static Object loadMissing(string path, Type t)
        {
            Object made = Missing == null ? null : Missing(path);
            if (made is null || !t.IsInstanceOfType(made)) return null;
            s_Registered[path] = made;
            return made;
        }
        /// <summary>
        /// Unity also returns assets and prefabs outside the scene; this lists only the
        /// non-destroyed game objects in EngineLoop's list and their components.
        /// </summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var r = new List<Object>();
            foreach (var go in EngineLoop.s_Objects)
            {
                if (go.m_Destroyed) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o); }
    }
}

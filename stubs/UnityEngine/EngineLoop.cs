// Part of the engine stand-in: the frame loop and the settings a host (the engine's player) gives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// What the engine's player does: one Frame() = time step, FixedUpdate, physics step, Update,
    /// coroutines, LateUpdate, OnGUI, deferred destroys. Start runs before a behaviour's first update.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Seconds a frame advances the clock.</summary>
        public static float step = 1f / 60f;
        /// <summary>Set by Application.Quit; the host ends its run.</summary>
        public static bool quitRequested;

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<(float time, Object obj)> s_Destroys = new List<(float, Object)>();
        static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();

        /// <summary>Data folder (PlayerPrefs, cache), streaming assets folder, platform, version.</summary>
        public static void Configure(string dataPath, string streamingAssetsPath, RuntimePlatform platform, string version = null)
        {
            Application.s_Data = dataPath;
            Application.s_Streaming = streamingAssetsPath;
            Application.platform = platform;
            if (version != null) Application.version = version;
            PlayerPrefs.Forget();
        }
        public static NetworkReachability internetReachability
        {
            get { return Application.internetReachability; }
            set { Application.internetReachability = value; }
        }

        /// <summary>Mouse position in screen pixels and whether the left button is held.</summary>
        public static void SetMouse(Vector3 position, bool held) { Input.mousePosition = position; Input.s_Held = held; }
        /// <summary>A key that is down during the next frame only.</summary>
        public static void PressKey(KeyCode key) { s_NextKeys.Add(key); }

        /// <summary>Live objects that have no parent, in creation order.</summary>
        public static GameObject[] rootObjects
        {
            get
            {
                GameObject.s_Live.RemoveAll(g => g.destroyed);
                return GameObject.s_Live.FindAll(g => g.transform.parent == null).ToArray();
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            s_Behaviours.Add(mb);
            Messages.Send(mb, "Awake", null);
        }

        internal static void QueueDestroy(Object obj, float t) { s_Destroys.Add((Time.time + t, obj)); }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.go.activeInHierarchy; }

        static void Call(string message, bool runStart)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (!Live(mb)) continue;
                if (!mb.started) { if (!runStart) continue; mb.started = true; Messages.Send(mb, "Start", null); if (!Live(mb)) continue; }
                Messages.Send(mb, message, null);
            }
        }

        static void Prune() { s_Behaviours.RemoveAll(mb => mb.destroyed); }

        public static void Frame()
        {
            Prune();
            float dt = step;
            Time.s_Frame++;
            Time.s_Delta = dt;
            Time.s_Smooth = Time.s_Smooth == 0 ? dt : Time.s_Smooth + (dt - Time.s_Smooth) * 0.2f;
            Time.s_Time += dt * Time.timeScale;
            Time.s_Unscaled += dt;
            Input.s_KeysDown.Clear();
            Input.s_KeysDown.UnionWith(s_NextKeys);
            s_NextKeys.Clear();

            Call("FixedUpdate", true);
            Physics2D.Step();
            Call("Update", true);
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy)
                    foreach (var co in mb.coroutines.ToArray()) Coroutines.Step(mb, co);
            Call("LateUpdate", false);
            Call("OnGUI", false);

            for (int i = 0; i < s_Destroys.Count; i++)
                if (s_Destroys[i].time <= Time.time) { var o = s_Destroys[i].obj; s_Destroys.RemoveAt(i--); if (o) o.DestroyNow(); }
            Input.s_WasHeld = Input.s_Held;
        }

        /// <summary>Destroys every live object and clears time, input and pending work (a fresh start in one process).</summary>
        public static void Reset()
        {
            foreach (var root in rootObjects) root.DestroyNow();
            s_Behaviours.Clear(); s_Destroys.Clear(); s_NextKeys.Clear();
            Input.s_KeysDown.Clear(); Input.s_Held = Input.s_WasHeld = false; Input.mousePosition = Vector3.zero;
            Time.s_Frame = 0; Time.s_Time = Time.s_Unscaled = Time.s_Delta = Time.s_Smooth = 0; Time.timeScale = 1;
            quitRequested = false;
            PlayerPrefs.Forget();
        }
    }
}

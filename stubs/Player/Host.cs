// Part of the host: builds what the game's scene holds, runs frames and turns commands into input.
// The tests boot the game through this same class.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SnakePlayer
{
    public class HostOptions
    {
        public const string Usage = "usage: Player [--data DIR] [--assets DIR] [--seed N] [--platform NAME] [SCRIPT]";
        /// <summary>PlayerPrefs and the bundle cache.</summary>
        public string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".snake-player");
        /// <summary>Streaming assets (config and bundles); by default the copy next to the build.</summary>
        public string assetsDir = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public int? seed;
        public RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>Command file; null reads standard input.</summary>
        public string script;

        public static HostOptions Parse(string[] args)
        {
            var o = new HostOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": o.dataDir = value; i++; break;
                    case "--assets": o.assetsDir = value; i++; break;
                    case "--seed": if (!int.TryParse(value, out int s)) return null; o.seed = s; i++; break;
                    case "--platform": if (!Enum.TryParse(value, true, out o.platform)) return null; i++; break;
                    default: if (args[i].StartsWith("--") || o.script != null) return null; o.script = args[i]; break;
                }
                if (i >= args.Length) return null;
            }
            return o;
        }
    }

    public static class Host
    {
        /// <summary>The scene's SnakeEntry object and its canvas.</summary>
        public static GameObject entry { get; private set; }
        public static Canvas canvas { get; private set; }

        /// <summary>A fresh start: the scene's objects, then SnakeEntry; no frame is run yet.</summary>
        public static void Boot(HostOptions o)
        {
            EngineLoop.Reset();
            Directory.CreateDirectory(o.dataDir);
            EngineLoop.Configure(Path.GetFullPath(o.dataDir), Path.GetFullPath(o.assetsDir), o.platform);
            if (o.seed.HasValue) UnityEngine.Random.InitState(o.seed.Value);

            entry = new GameObject("SnakeEntry");
            var canvasObject = new GameObject("Canvas");
            canvasObject.layer = 5;
            var rect = canvasObject.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            canvasObject.transform.SetParent(entry.transform, false);
            canvas = canvasObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvasObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
            var cameraObject = new GameObject("UICamera");
            cameraObject.transform.SetParent(entry.transform, false);
            var camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            canvas.worldCamera = camera;
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("InitMagicSDK").AddComponent<InitMagicSDK>();
            entry.AddComponent<SnakeEntry>();
        }

        /// <summary>Runs n frames, fewer when the game quits.</summary>
        public static void Frames(int n)
        {
            for (int i = 0; i < n && !EngineLoop.quitRequested; i++) EngineLoop.Frame();
        }

        /// <summary>One command line; false once the game has quit.</summary>
        public static bool Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return !EngineLoop.quitRequested;
            Console.WriteLine("> " + line);
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int n;
            switch (w[0])
            {
                case "wait" when w.Length == 2 && int.TryParse(w[1], out n): Frames(n); break;
                case "tap" when w.Length == 2: Tap(w[1]); break;
                case "drag" when w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx) && int.TryParse(w[2], out n): Drag(dx, n); break;
                case "key" when w.Length == 2 && Enum.TryParse(w[1], true, out KeyCode key): EngineLoop.PressKey(key); Frames(1); break;
                case "dump" when w.Length == 1: Console.Write(Dump()); break;
                default: Console.WriteLine("[Host] unknown command: " + line); break;
            }
            return !EngineLoop.quitRequested;
        }

        /// <summary>Pointer down, up and click on the active object of that name, then a frame.</summary>
        public static bool Tap(string name)
        {
            var target = GameObject.Find(name);
            if (target == null) { Console.WriteLine("[Host] tap: no active object " + name); return false; }
            EventSystem.current.Tap(target);
            Frames(1);
            return true;
        }

        /// <summary>Holds the mouse, moves it dx pixels over the given frames, releases it.</summary>
        public static void Drag(float dx, int frames)
        {
            var start = new Vector3(Screen.width / 2f, Screen.height / 4f, 0);
            EngineLoop.SetMouse(start, true);
            Frames(1);
            for (int i = 1; i <= frames; i++)
            {
                EngineLoop.SetMouse(start + Vector3.right * (dx * i / Math.Max(1, frames)), true);
                Frames(1);
            }
            EngineLoop.SetMouse(start + Vector3.right * dx, false);
            Frames(1);
        }

        /// <summary>The screen as text: active UI under the canvas, the world canvas's objects, playing sounds.</summary>
        public static string Dump()
        {
            var sb = new StringBuilder();
            sb.AppendLine("=== frame " + Time.frameCount + " ===");
            sb.AppendLine("UI:");
            if (canvas) foreach (Transform t in canvas.transform) DumpUI(t, 1, sb);
            sb.AppendLine("World:");
            foreach (var root in EngineLoop.rootObjects)
            {
                var c = root.GetComponent<Canvas>();
                if (c == null || c.renderMode != RenderMode.WorldSpace || !root.activeInHierarchy) continue;
                foreach (Transform t in root.transform)
                {
                    if (!t.gameObject.activeInHierarchy) continue;
                    var label = t.GetComponentInChildren<Text>();
                    sb.AppendFormat(CultureInfo.InvariantCulture, "  {0} ({1:F2}, {2:F2}){3}\n", t.name, t.position.x, t.position.y,
                        label != null ? " \"" + label.text + "\"" : "");
                }
            }
            sb.AppendLine("Audio:");
            foreach (var root in EngineLoop.rootObjects)
                foreach (var a in root.GetComponentsInChildren<AudioSource>())
                    if (a.isPlaying) sb.AppendFormat(CultureInfo.InvariantCulture, "  {0} volume {1:F2}{2}\n", a.clip.name, a.volume, a.loop ? " loop" : "");
            return sb.ToString();
        }

        static void DumpUI(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeSelf) return;
            var text = t.GetComponent<Text>();
            sb.Append(' ', depth * 2).Append(t.name);
            if (text != null) sb.Append(" \"").Append(text.text).Append('"');
            sb.AppendLine();
            foreach (Transform c in t) DumpUI(c, depth + 1, sb);
        }
    }
}

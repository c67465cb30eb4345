// Stand-in for Unity: the player loop (fixed 1/30 s frames) and the console that is its screen and input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float Step = 1f / 30f;
        public static bool QuitRequested { get; set; }

        // One frame: Start, Update, tweens, coroutines, LateUpdate, then deferred Destroy.
        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = Step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Step;
            MonoBehaviour[] all = Scene.behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
                if (!mb.started && Scene.Runnable(mb)) { mb.started = true; Scene.Call(mb, "Start"); }
            foreach (MonoBehaviour mb in all)
                if (mb.started && Scene.Runnable(mb)) Scene.Call(mb, "Update");
            DG.Tweening.DOTween.Update();
            Coroutines.Update();
            foreach (MonoBehaviour mb in all)
                if (mb.started && Scene.Runnable(mb)) Scene.Call(mb, "LateUpdate");
            Scene.EndOfFrame();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / Step - 1e-4);
            for (int i = 0; i < n; i++) Frame();
        }

        // One console line; returns what the console prints.
        public static string Command(string line)
        {
            string[] p = (line ?? "").Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) return "";
            string arg = p.Length > 1 ? p[1].Trim() : "";
            switch (p[0].ToLowerInvariant())
            {
                case "screen": return Screen();
                case "click": return Click(arg);
                case "key": return Key(arg);
                case "swipe": return Swipe(arg);
                case "tap": return Tap();
                case "wait":
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0) return "usage: wait SECONDS";
                    Run(s);
                    return "";
                case "quit": Application.Quit(); return "";
                default: return "unknown command: " + p[0] + " (screen, click PATH, key A|D|W|S, swipe up|down|left|right, tap, wait SECONDS, quit)";
            }
        }

        public static string PathOf(Transform t)
        {
            string s = t.name;
            for (Transform q = t.parent; q != null; q = q.parent) s = q.name + "/" + s;
            return s;
        }

        // Every active object that shows a Text, a Button, a Filled Image or a Tiled one's width, by path from its root.
        static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Scene.Roots()) List(root.transform, sb);
            return sb.ToString().TrimEnd('\n');
        }
        static void List(Transform t, StringBuilder sb)
        {
            GameObject g = t.gameObject;
            if (!g.activeInHierarchy) return;
            var parts = new List<string>();
            Button b = g.GetComponent<Button>();
            if (b != null) parts.Add(b.enabled && b.interactable ? "[button]" : "[button disabled]");
            Image img = g.GetComponent<Image>();
            if (img != null && img.enabled && img.type == Image.Type.Filled)
                parts.Add("[fill " + img.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            if (img != null && img.enabled && img.type == Image.Type.Tiled)
                parts.Add("[cells " + (t as RectTransform).sizeDelta.x.ToString("0", CultureInfo.InvariantCulture) + " wide]");
            Text text = g.GetComponent<Text>();
            if (text != null && text.enabled) parts.Add("\"" + (text.text ?? "").Replace("\n", "\\n") + "\"");
            if (parts.Count > 0) sb.Append(PathOf(t)).Append(' ').Append(string.Join(" ", parts)).Append('\n');
            foreach (Transform c in t.children.ToArray()) List(c, sb);
        }

        static string Click(string path)
        {
            if (path == "") return "usage: click PATH";
            Transform t = Scene.FindPath(path.Trim('/'));
            if (t == null) return "no such object: " + path;
            Button b = t.GetComponent<Button>();
            if (b == null) return "not a button: " + path;
            if (!t.gameObject.activeInHierarchy) return "hidden: " + path;
            if (!b.enabled || !b.interactable) return "disabled: " + path;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(t.gameObject);
            try { b.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            Frame();
            return "";
        }

        static string Key(string k)
        {
            if (!Enum.TryParse(k.ToUpperInvariant(), out KeyCode code) || k.Length != 1) return "usage: key A|D|W|S";
            Input.keysDown.Add(code);
            Frame();
            return "";
        }

        static readonly Vector3 Centre = new Vector3(360, 640, 0);

        // Press, move 40 px a frame for three frames, release.
        static string Swipe(string dir)
        {
            Vector3 d;
            switch (dir.ToLowerInvariant())
            {
                case "up": d = Vector3.up; break;
                case "down": d = Vector3.down; break;
                case "left": d = Vector3.left; break;
                case "right": d = Vector3.right; break;
                default: return "usage: swipe up|down|left|right";
            }
            Input.Press(Centre);
            Frame();
            for (int i = 1; i <= 3; i++) { Input.mousePosition = Centre + d * (40 * i); Frame(); }
            Input.Release();
            Frame();
            return "";
        }

        static string Tap()
        {
            Input.Press(Centre);
            Frame();
            Input.Release();
            Frame();
            return "";
        }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool held, down, up;
        public static Vector3 mousePosition { get; internal set; } = new Vector3(360, 640, 0);
        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
        /// <summary>
        /// Only button 0 is ever reported in this stub, where Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int b) => b == 0 && down;
        public static bool GetMouseButton(int b) => b == 0 && held;
        public static bool GetMouseButtonUp(int b) => b == 0 && up;
        internal static void Press(Vector3 at) { mousePosition = at; held = down = true; }
        internal static void Release() { held = false; up = true; }
        internal static void EndFrame() { keysDown.Clear(); down = up = false; }
    }
}

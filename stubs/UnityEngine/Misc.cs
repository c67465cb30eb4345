// Stand-in for Unity: assets, Animator, Renderer, Camera, Application, PlayerPrefs, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }
    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        /// <summary>
        /// Play and PlayOneShot do nothing in this stub, where Unity plays the clip.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip c, float volumeScale = 1) { }
    }

    // Keeps the last state played and the last trigger set.
    public class Animator : Behaviour
    {
        public string state = "";
        public string lastTrigger = "";
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) { state = stateName; }
        public void SetTrigger(string name) { lastTrigger = name; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, while Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material m) { shader = m.shader; color = m.color; name = m.name; }
    }
    public class Renderer : Component
    {
        Material mat;
        [NonSerialized] bool own;
        public Material sharedMaterial { get => mat ??= new Material(Shader.Find("Standard")); set { mat = value; own = false; } }
        // Like Unity, the first read gives this renderer its own copy.
        public Material material
        {
            get { if (!own) { mat = new Material(sharedMaterial); own = true; } return mat; }
            set { mat = value; own = true; }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (GameObject g in Scene.Objects())
                {
                    Camera c = g.activeInHierarchy ? g.GetComponent<Camera>() : null;
                    if (c == null || !c.enabled) continue;
                    if (g.tag == "MainCamera") return c;
                    // When no enabled camera is tagged MainCamera, this stub falls back to the
                    // first other enabled camera, where Unity returns null.
                    any ??= c;
                }
                return any;
            }
        }
        // Perspective projection onto the 720x1280 screen; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float z = Math.Abs(v.z) < 1e-4f ? 1e-4f : v.z;
            float aspect = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
            return new Vector3((v.x / (z * h * aspect) + 1) / 2 * UnityEngine.Screen.width, (v.y / (z * h) + 1) / 2 * UnityEngine.Screen.height, v.z);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static bool runInBackground;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath => AppContext.BaseDirectory;
        public static string persistentDataPath
        {
            get
            {
                string p = Path.GetFullPath(Environment.GetEnvironmentVariable("RUNNER_DATA") is string s && s != "" ? s : "save");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        // Sends OnApplicationQuit to every behaviour; the player stops after the current command.
        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            EngineLoop.QuitRequested = true;
            foreach (MonoBehaviour mb in Scene.behaviours.ToArray())
                if (!mb.destroyed && mb.awoken) Scene.Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    // Kept as JSON in <persistentDataPath>/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> data;
        static string loadedFrom;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Data
        {
            get
            {
                string f = File;
                if (data == null || loadedFrom != f)
                {
                    loadedFrom = f;
                    data = System.IO.File.Exists(f)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(f)) ?? new Dictionary<string, JsonElement>()
                        : new Dictionary<string, JsonElement>();
                }
                return data;
            }
        }
        static void Put(string key, object v)
        {
            Data[key] = JsonSerializer.SerializeToElement(v);
            Save();
        }
        public static void SetInt(string key, int v) => Put(key, v);
        public static void SetString(string key, string v) => Put(key, v ?? "");
        public static int GetInt(string key, int def = 0) =>
            Data.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : def;
        public static string GetString(string key, string def = "") =>
            Data.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
        public static void Save()
        {
            if (data == null) return;
            System.IO.File.WriteAllText(loadedFrom, JsonSerializer.Serialize(data));
        }
    }

    // Fetches file:// and http(s):// URLs when made; done by the next frame.
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public readonly string url;
        public byte[] bytes { get; private set; } = new byte[0];
        /// <summary>
        /// The constructor waits for the whole fetch, so isDone is true at once here; Unity's WWW
        /// downloads in the background and becomes done on a later frame.
        /// </summary>
        public bool isDone => true;
        // Null on success; the reason when the fetch failed or the server answered an error status.
        public string error { get; private set; }

        // A failed fetch leaves no bytes.
        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                else
                {
                    HttpResponseMessage answer = http.GetAsync(url).Result;
                    if (!answer.IsSuccessStatusCode) error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                    bytes = answer.Content.ReadAsByteArrayAsync().Result;
                }
            }
            catch (Exception e) { error = e.Message; }
        }

        // The whole answer is read in the constructor; nothing is left to release.
        public void Dispose() { }

        // A PNG gives its size; anything else gives Unity's 8x8 "missing" texture.
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                // Only a PNG header's size is read here, and no pixels are decoded; Unity also
                // decodes JPG data into a texture.
                if (b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                    return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) { name = url };
                return new Texture2D(8, 8) { name = url };
            }
        }
        /// <summary>
        /// The encoding argument is ignored and escaped bytes are decoded as UTF-8, while Unity
        /// decodes with the given encoding.
        /// </summary>
        public static string UnEscapeURL(string s, Encoding e) => System.Net.WebUtility.UrlDecode(s);
    }
}

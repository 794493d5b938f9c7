// Stand-in for Unity's camera, audio, resources, materials and shaders. Plain: nothing is rendered
// or heard; the state the scripts read is kept and what they ask for is reported through Debug.Log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum DepthTextureMode { None, Depth }

    public class Camera : Behaviour
    {
        public static Camera main => Host.SceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public DepthTextureMode depthTextureMode { get; set; }
        /// <summary>
        /// Returns the point unchanged; Unity's ScreenToWorldPoint maps screen pixels through the
        /// camera's projection and transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Returns the world point as is; Unity projects it through cam.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
        /// <summary>
        /// Always returns true and treats the screen point as a world point; Unity casts a ray
        /// through cam and returns false when it misses the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public class Collider2D : Behaviour { }

    public class RenderTexture : Object { }
    public class Sprite : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        internal static string NameOf(int id) => ids.First(p => p.Value == id).Key;

        /// <summary>Finds a shader declared as Shader "name" in a .shader file beside the program.</summary>
        public static Shader Find(string name)
        {
            foreach (var file in Directory.EnumerateFiles(AppContext.BaseDirectory, "*.shader", SearchOption.AllDirectories))
            {
                var m = Regex.Match(File.ReadAllText(file), "Shader\\s+\"([^\"]+)\"");
                if (m.Success && m.Groups[1].Value == name) return new Shader { name = name };
            }
            return null;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
        }
        public void SetFloat(string property, float value) => floats[property] = value;
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
        public float GetFloat(string property) => floats.TryGetValue(property, out var v) ? v : 0f;
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
    }

    public static class Graphics
    {
        internal static Material lastMaterial;
        internal static bool used;

        /// <summary>Copies src to dest; reported only when the material used changes.</summary>
        public static void Blit(RenderTexture src, RenderTexture dest, Material mat = null)
        {
            // No pixels are copied here; Unity's Blit renders src into dest, through mat's shader
            // when one is given.
            if (used && ReferenceEquals(mat, lastMaterial)) return;
            used = true;
            lastMaterial = mat;
            Debug.Log(mat == null ? "Graphics.Blit: plain copy" : $"Graphics.Blit: material {mat.name}");
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Loads Resources/&lt;path&gt;.wav from beside the program; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Only AudioClip loads; any other T gives null here, while Unity's Resources.Load
            // returns any asset type stored under Resources.
            if (typeof(T) != typeof(AudioClip)) return null;
            if (loaded.TryGetValue(path, out var cached)) return (T)cached;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if (!File.Exists(file)) return null;
            using var reader = new BinaryReader(File.OpenRead(file));
            reader.ReadBytes(22);
            int channels = reader.ReadInt16(), rate = reader.ReadInt32();
            reader.ReadBytes(6);
            int bits = reader.ReadInt16();
            reader.ReadBytes(4);
            int dataSize = reader.ReadInt32();
            var clip = new AudioClip { name = Path.GetFileName(path), length = dataSize / (float)(rate * channels * bits / 8) };
            loaded[path] = clip;
            return (T)(Object)clip;
        }
    }

    public class AudioSource : Behaviour
    {
        float endsAt, pausedLeft;
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool isPlaying => playing && !paused && (loop || Time.time < endsAt);

        public void Play()
        {
            if (clip == null) { Debug.LogWarning("AudioSource.Play: no clip"); return; }
            playing = true;
            paused = false;
            endsAt = Time.time + clip.length;
            Debug.Log($"AudioSource.Play: {clip.name} volume {volume:0.##}{(loop ? " loop" : "")}");
        }

        public void Stop()
        {
            if (isPlaying) Debug.Log($"AudioSource.Stop: {clip.name}");
            playing = paused = false;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            paused = true;
            pausedLeft = endsAt - Time.time;
            Debug.Log($"AudioSource.Pause: {clip.name}");
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            endsAt = Time.time + pausedLeft;
            Debug.Log($"AudioSource.UnPause: {clip.name}");
        }

        public void PlayOneShot(AudioClip shot, float volumeScale = 1f)
        {
            if (shot == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            Debug.Log($"AudioSource.PlayOneShot: {shot.name} volume {volume * volumeScale:0.##}");
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length);
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): assets loaded from Resources, the camera, and what
// is drawn or heard. Nothing is rendered or played: sprites, colours, alpha, audio and particles are state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; } = 750;
        public static int height { get; internal set; } = 1334;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float UnitsPerPixel => orthographicSize * 2 / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var origin = transform.position;
            return new Vector3(origin.x + (position.x - Screen.width / 2f) * UnitsPerPixel, origin.y + (position.y - Screen.height / 2f) * UnitsPerPixel, origin.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var origin = transform.position;
            return new Vector3((position.x - origin.x) / UnitsPerPixel + Screen.width / 2f, (position.y - origin.y) / UnitsPerPixel + Screen.height / 2f, position.z - origin.z);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        readonly Pixel[] pixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Pixel[width * height];
        }

        /// <summary>Copies from the frame buffer, clamped to this texture and the screen. No renderer fills the frame buffer here, so what is read is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = Math.Min(Math.Min((int)source.width, width - destX), Screen.width - (int)source.x);
            int h = Math.Min(Math.Min((int)source.height, height - destY), Screen.height - (int)source.y);
            var frameBuffer = new Pixel(0, 0, 0, 0, false);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++) pixels[(destY + y) * width + destX + x] = frameBuffer;
            }
        }

        /// <summary>Uploads the pixels to the GPU in the engine; there is no GPU here, the pixels are already where EncodeToPNG reads them.</summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var png = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                // Texture rows go up from the bottom, PNG rows down from the top.
                for (int x = 0; x < width; x++) png.SetPixel(pixels[y * width + x], x, height - 1 - y);
            }
            return png.Save();
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, name = texture.name };
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1;

        public void SetAlpha(float alpha) => this.alpha = alpha;

        public float GetAlpha() => alpha;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;

        public void Stop() => isPlaying = false;
    }

    public static class Resources
    {
        internal static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load<Object>(path);

        /// <summary>Prefabs that host registered, TextAsset from .csv/.json/.txt, Texture2D or Sprite from .png, AudioClip from .wav; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!cache.TryGetValue((typeof(T), path), out var asset))
            {
                asset = cache[(typeof(T), path)] = Find<T>(path);
            }
            return asset as T;
        }

        static Object Find<T>(string path)
        {
            string file = Path.Combine(Root, path), name = Path.GetFileName(path);
            if (Engine.prefabs.TryGetValue(path, out var prefab) && typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                return new GameObject(name, prefab);
            }
            var text = new[] { ".csv", ".json", ".txt" }.Select(e => file + e).FirstOrDefault(File.Exists);
            if (text != null && typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return new TextAsset { name = name, text = File.ReadAllText(text) };
            }
            if (File.Exists(file + ".png") && (typeof(T) == typeof(Sprite) || typeof(T).IsAssignableFrom(typeof(Texture2D))))
            {
                var png = Png.Open(File.ReadAllBytes(file + ".png"));
                var texture = new Texture2D(png.Width, png.Height) { name = name };
                return typeof(T) == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, png.Width, png.Height), Vector2.zero) : texture;
            }
            if (File.Exists(file + ".wav") && typeof(T).IsAssignableFrom(typeof(AudioClip)))
            {
                return new AudioClip { name = name };
            }
            return null;
        }
    }
}

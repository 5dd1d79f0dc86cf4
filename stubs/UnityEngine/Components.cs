// Stand-in for the Unity engine's built-in components: renderers, text, sprites, camera, animator
// and audio. Nothing is drawn or played: they keep the values that the scripts set, and audio is
// written to the log as "[audio] ...".
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return _floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        internal Material Copy()
        {
            var copy = new Material();
            foreach (var pair in _floats) copy._floats[pair.Key] = pair.Value;
            return copy;
        }
    }

    public class Renderer : Component
    {
        private Material _material;

        public int sortingOrder;
        public string sortingLayerName = "Default";

        /// <summary>Each renderer has a material of its own.</summary>
        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }

        public virtual Bounds bounds
        {
            // The size is left at zero here, unlike Unity, whose Renderer.bounds spans the drawn
            // geometry in world space.
            get { return new Bounds { center = transform.position }; }
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Renderer)base.CloneFor(owner);
            copy._material = _material == null ? null : _material.Copy();
            return copy;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        /// <summary>The sprite's size in units (100 pixels a unit) times the object's scale.</summary>
        public override Bounds bounds
        {
            get
            {
                // Always 100 pixels to the unit and rotation ignored here, whereas Unity uses the
                // sprite's own pixels-per-unit and gives world bounds of the rotated sprite.
                var size = sprite == null ? Vector3.zero : new Vector3(sprite.rect.width / 100f, sprite.rect.height / 100f, 0);
                return new Bounds { center = transform.position, size = Vector3.Scale(size, transform.lossyScale) };
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>A texture sized from a PNG's header; the pixels are not decoded.</summary>
        internal static Texture2D FromPng(byte[] png, string name)
        {
            if (png == null || png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return null;
            return new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) { name = name };
        }

        private static int BigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is ignored in this stub; Unity keeps it as the sprite's pivot.
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public static Camera main
        {
            get
            {
                var go = Engine.SceneObjects().FirstOrDefault(o => o.tag == "MainCamera" && o.GetComponent<Camera>() != null);
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private string _state;

        public void Play(string stateName)
        {
            _state = stateName;
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("[audio] Play " + name);
        }

        public void Stop()
        {
            isPlaying = false;
            Debug.Log("[audio] Stop " + name);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            Debug.Log("[audio] PlayClipAtPoint " + (clip == null ? "null" : clip.name) + " " + volume);
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        /// <summary>A Sprite or Texture2D for path.png under the game's Resources folder, null where
        /// there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var key = typeof(T).Name + ":" + path;
            Object asset;
            if (!Loaded.TryGetValue(key, out asset))
            {
                var file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".png");
                var texture = File.Exists(file) ? Texture2D.FromPng(File.ReadAllBytes(file), Path.GetFileName(path)) : null;
                if (texture != null && typeof(T) == typeof(Sprite))
                    asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                else
                    asset = texture;
                Loaded[key] = asset;
            }
            // Any T other than Sprite or Texture2D comes back null, where Unity would load an
            // asset of that type.
            return asset as T;
        }
    }
}

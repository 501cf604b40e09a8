// Stand-in for Unity's built-in components and assets (Camera, Canvas, Animator, renderers,
// Physics2D, GUIStyle): plain data holders; nothing is drawn or animated. Physics2D has no
// bodies: only the overlap queries and the trigger calls of colliders that start to overlap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    /// An image's bytes; the size is read from a PNG header, nothing is decoded further.
    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        internal Texture2D(byte[] data)
        {
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
        }
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// No sound device here: a source only keeps what it would play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }

    public class Camera : Behaviour
    {
        static Camera _main;

        public float orthographicSize { get; set; } = 5f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// The scene's camera; a blank one is made when the scene holds none.
        public static Camera main
        {
            get
            {
                if (_main == null)
                {
                    _main = FindObjectOfType<Camera>() ?? new GameObject("Main Camera").AddComponent<Camera>();
                }
                return _main;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * orthographicSize * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * orthographicSize;
            Vector3 p = transform.position;
            return new Vector3(p.x + x, p.y + y, position.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float x = ((position.x - p.x) / (orthographicSize * aspect) + 1f) / 2f * Screen.width;
            float y = ((position.y - p.y) / orthographicSize + 1f) / 2f * Screen.height;
            return new Vector3(x, y, position.z - p.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> _integers = new Dictionary<string, int>();

        /// The controller's default state ("Layer.State"), set by the view; with no clips to
        /// play, the animator stays in it.
        string defaultState = "";

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetTrigger(string name)
        {
        }

        public void SetInteger(string name, int value)
        {
            _integers[name] = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { nameHash = StringToHash(defaultState) };
        }

        public void Update(float deltaTime)
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material material { get; set; } = new Material();

        public Material[] materials
        {
            get { return new[] { material }; }
            set { material = value.Length > 0 ? value[0] : null; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        public float startRotation { get; set; }

        public void Play()
        {
        }

    }

    /// A collider is a circle of the given radius around its object's position.
    public class Collider2D : Behaviour
    {
        public float radius { get; set; } = 0.5f;

        /// The radius in the world, with the object's scale.
        internal float Reach
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal bool Overlaps(Vector2 point, float extra)
        {
            return Vector2.Distance(transform.position, point) <= Reach + extra;
        }
    }

    public struct LayerMask
    {
        static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            lock (_names)
            {
                int index = _names.IndexOf(layerName);
                if (index < 0)
                {
                    while (_names.Count < 8)
                    {
                        _names.Add("");
                    }
                    _names.Add(layerName);
                    index = _names.Count - 1;
                }
                return index;
            }
        }
    }

    public static class Physics2D
    {
        static HashSet<KeyValuePair<Collider2D, Collider2D>> _touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        /// The physics step of a frame: OnTriggerEnter2D goes to the behaviours of both objects
        /// when two enabled colliders of different objects start to overlap.
        internal static void Step()
        {
            List<Collider2D> all = new List<Collider2D>(Colliders(-1));
            var touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            var entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    if (all[i].gameObject != all[j].gameObject && all[i].Overlaps(all[j].transform.position, all[j].Reach))
                    {
                        var pair = new KeyValuePair<Collider2D, Collider2D>(all[i], all[j]);
                        touching.Add(pair);
                        if (!_touching.Contains(pair))
                        {
                            entered.Add(pair);
                        }
                    }
                }
            }
            _touching = touching;
            foreach (var pair in entered)
            {
                Trigger(pair.Key, pair.Value);
                Trigger(pair.Value, pair.Key);
            }
        }

        static void Trigger(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb.enabledCalled && self.gameObject.activeInHierarchy && other.gameObject.activeInHierarchy)
                {
                    System.Reflection.MethodInfo m = Lifecycle.FindMethod(mb.GetType(), "OnTriggerEnter2D");
                    if (m != null)
                    {
                        Lifecycle.Invoke(mb, m, new object[] { other });
                    }
                }
            }
        }

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            foreach (GameObject go in Scene.AllObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                {
                    if (c.enabled)
                    {
                        yield return c;
                    }
                }
            }
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (Collider2D c in Colliders(layerMask))
            {
                if (c.Overlaps(point, 0f))
                {
                    return c;
                }
            }
            return null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Collider2D c in Colliders(-1))
            {
                if (c.Overlaps(point, radius))
                {
                    hits.Add(c);
                }
            }
            return hits.ToArray();
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    /// Measures text as a monospaced font would: wide (CJK) characters are a full em, others half.
    public class GUIStyle
    {
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }

        public Vector2 CalcSize(GUIContent content)
        {
            float width = 0f;
            foreach (char c in content.text ?? "")
            {
                width += c > 0x2E80 ? fontSize : fontSize / 2f;
            }
            return new Vector2(width, fontSize * 1.2f);
        }
    }
}

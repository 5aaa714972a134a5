// Stand-in for Unity's rendering, 2D physics and animation types (plain holders) and Camera's screen-to-world mapping.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite() : this("Sprite") { }
        public Sprite(string name) => this.name = name;
    }

    public class Texture : Object { }
    public class RenderTexture : Texture
    {
        public int width, height, depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>
        /// IDs are handed out as 1, 2, 3 and so on in the order names are first asked for, so they
        /// differ from Unity's and depend on call order.
        /// </summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out var t) ? t : null;
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (var ch in name) h = (h ^ ch) * 16777619;
                return h;
            }
        }
        // The app triggers and rebinds the feedback animation; nothing reads that back.
        public void SetTrigger(int id) { }
        public void SetBool(int id, bool value) => bools[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        /// <summary>
        /// In this stub Rebind does nothing, so values stored with SetBool stay in place.
        /// </summary>
        public void Rebind() { }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        // An orthographic camera shows 2 orthographicSize world units over the screen's height.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            // Unity reads z as a distance from the camera and ignores the orthographic flag only
            // for orthographic cameras; this stub always maps orthographically from the full
            // Screen size and passes z through unchanged.
            return new Vector3((position.x - Screen.width / 2f) * unitsPerPixel + p.x, (position.y - Screen.height / 2f) * unitsPerPixel + p.y, position.z);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 world = cam != null ? (Vector2)cam.ScreenToWorldPoint(screenPoint) : screenPoint;
            localPoint = world - (Vector2)rect.position;
            // This stub always returns true and ignores pivot, rotation and scale, where Unity
            // returns false when the point cannot be projected onto the rectangle's plane.
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local);
            return rect.rect.Contains(local);
        }
    }
}

// Stand-in for Unity's built-in components and assets: cameras, canvases, renderers, colliders
// and 2D physics queries, the Animator and AudioSource (they hold state, nothing is drawn or
// heard; an Animator's states end with their animation events), and the blank art assets
// (Sprite, Texture, Material, Font, AudioClip, ...).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    /// <summary>
    /// An orthographic camera: screen points map to the world through its position and size.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int targetDisplay { get; set; }
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// The first enabled camera tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.FindActive(typeof(Camera)))
                {
                    Camera camera = (Camera)o;
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Screen.height stands in for the camera's pixel height, which in Unity follows its
        /// viewport rect and target texture; with orthographicSize 5 and a 1000 pixel screen, a
        /// pixel is 0.01 units.
        /// </summary>
        private float UnitsPerPixel
        {
            get { return orthographicSize * 2f / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(
                center.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                center.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
                center.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 center = transform.position;
            return new Vector3(
                (position.x - center.x) / UnitsPerPixel + Screen.width / 2f,
                (position.y - center.y) / UnitsPerPixel + Screen.height / 2f,
                position.z - center.z);
        }
    }

    public enum RenderMode
    {
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;

        /// <summary>
        /// Empty: no layout is rebuilt, where Unity brings every canvas up to date.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(Size, transform.lossyScale)); }
        }

        internal virtual Vector3 Size
        {
            get { return Vector3.zero; }
        }

        /// <summary>
        /// The block is ignored, where Unity applies its values when the renderer draws.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Vector3 Size
        {
            get { return sprite == null ? Vector3.zero : sprite.bounds.size; }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Vector3 Size
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter == null ? Vector3.zero : filter.mesh.bounds.size;
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class CharacterController : Collider
    {
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0f), Vector3.Scale(Size, scale));
            }
        }

        internal abstract Vector3 Size { get; }

        /// <summary>
        /// Tests the axis-aligned bounds, so a box's rotation is ignored, where Unity tests the
        /// collider's true shape.
        /// </summary>
        internal virtual bool OverlapsCircle(Vector2 point, float radius)
        {
            Vector3 closest = bounds.ClosestPoint(new Vector3(point.x, point.y, transform.position.z));
            return Vector2.Distance(closest, point) <= radius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector3 Size
        {
            get { return size; }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Vector3 Size
        {
            get { return new Vector3(radius * 2f, radius * 2f, 0f); }
        }

        internal override bool OverlapsCircle(Vector2 point, float r)
        {
            Vector3 center = bounds.center;
            return Vector2.Distance(center, point) <= radius * Mathf.Abs(transform.lossyScale.x) + r;
        }
    }

    /// <summary>
    /// Point and circle queries against the enabled 2D colliders of active objects.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>
        /// No layer mask is taken: colliders on every layer count, where Unity's default skips the
        /// Ignore Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Object o in EngineLoop.FindActive(typeof(Collider2D)))
            {
                Collider2D collider = (Collider2D)o;
                if (collider.enabled && collider.OverlapsCircle(point, radius))
                {
                    hits.Add(collider);
                }
            }
            return hits.ToArray();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            return OverlapCircleAll(point, 0f);
        }
    }

    public enum AnimatorControllerParameterType
    {
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    /// <summary>
    /// An animator controller as the editor makes it, holding only its states: the trigger that
    /// enters each one and the animation event that its clip ends with (AddState is the stand-in's
    /// own way to make one; a clip's length is art, which is not here).
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        private readonly Dictionary<string, string> _endEvents = new Dictionary<string, string>();

        public void AddState(string trigger, string endEvent)
        {
            _endEvents[trigger] = endEvent;
        }

        internal bool TryGetEndEvent(string trigger, out string endEvent)
        {
            return _endEvents.TryGetValue(trigger, out endEvent);
        }
    }

    /// <summary>
    /// Holds its parameters. A trigger enters its controller's state of that name, ending the one
    /// before unfinished; the state's clip plays until a later frame, and its end event then goes
    /// to the object's scripts. A blank controller has no states, so a state lasts no time.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private string _endEvent;
        private int _enteredFrame;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public AnimatorControllerParameter[] parameters
        {
            // Always empty, where Unity lists the controller's parameters.
            get { return new AnimatorControllerParameter[0]; }
        }

        public bool GetBool(string name)
        {
            object value;
            return _values.TryGetValue(name, out value) && (bool)value;
        }

        public void SetBool(string name, bool value)
        {
            _values[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            _values[name] = value;
        }

        public void SetTrigger(string name)
        {
            _values[name] = true;
            string endEvent;
            if (runtimeAnimatorController != null && runtimeAnimatorController.TryGetEndEvent(name, out endEvent))
            {
                _endEvent = endEvent;
                _enteredFrame = Time.frameCount;
            }
        }

        /// <summary>
        /// The frame's animation step: a state entered on an earlier frame has played its clip.
        /// </summary>
        internal void Advance()
        {
            if (_endEvent != null && enabled && Time.frameCount > _enteredFrame)
            {
                string endEvent = _endEvent;
                _endEvent = null;
                gameObject.SendMessage(endEvent);
            }
        }

        public void ResetTrigger(string name)
        {
            _values.Remove(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Always a default value with length 0, where Unity describes the state playing on
            // that layer.
            return new AnimatorStateInfo();
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>
    /// Plays nothing: a clip counts as playing until its length has passed, a looped one until
    /// stopped.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private float _startedAt = -1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;

        public float time
        {
            get { return _startedAt < 0f ? 0f : Time.realtimeSinceStartup - _startedAt; }
            set { _startedAt = Time.realtimeSinceStartup - value; }
        }

        public bool isPlaying
        {
            get { return _startedAt >= 0f && clip != null && (loop || time < clip.length); }
        }

        public void Play()
        {
            _startedAt = Time.realtimeSinceStartup;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop()
        {
            _startedAt = -1f;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 100;
        public virtual int height { get; set; } = 100;
    }

    public class Texture2D : Texture
    {
    }

    public struct RenderTextureDescriptor
    {
        public int width { get; set; }
        public int height { get; set; }

        public RenderTextureDescriptor(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(RenderTextureDescriptor desc)
        {
            width = desc.width;
            height = desc.height;
        }
    }

    /// <summary>
    /// A blank sprite: a 100 x 100 pixel rect at 100 pixels a unit, pivot in the middle.
    /// </summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; } = new Texture2D();
        public Rect rect { get; private set; } = new Rect(0f, 0f, 100f, 100f);
        public Vector2 pivot { get; private set; } = new Vector2(50f, 50f);
        public float pixelsPerUnit { get; private set; } = 100f;

        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 center = (rect.size / 2f - pivot) / pixelsPerUnit;
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _propertyIds = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            // A new shader comes back for any name, where Unity returns null for a shader it
            // cannot find.
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!_propertyIds.TryGetValue(name, out id))
            {
                id = _propertyIds.Count + 1;
                _propertyIds[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public Color color { get; set; } = Color.white;

        public Material()
        {
        }

        public Material(Shader shader)
        {
            name = shader == null ? "" : shader.name;
        }

        public void SetInt(string name, int value)
        {
            _ints[name] = value;
        }

        public bool SetPass(int pass)
        {
            return true;
        }
    }

    public class MaterialPropertyBlock
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

        public void SetFloat(int nameID, float value)
        {
            _floats[nameID] = value;
        }
    }

    public class Font : Object
    {
    }

    public enum FontStyle
    {
        Normal = 0
    }

    public enum TextAnchor
    {
        UpperCenter = 1,
        MiddleCenter = 4
    }

    /// <summary>
    /// There is no clipboard: Copy copies nothing.
    /// </summary>
    public class TextEditor
    {
        public string text { get; set; } = "";

        public void SelectAll()
        {
        }

        public void Copy()
        {
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(world);
            // Always true, where Unity returns false when the screen point's ray does not meet the
            // rect's plane.
            return true;
        }
    }
}

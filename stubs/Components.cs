// Stand-in for the Unity engine's rendering, sound, video, UI and scene loading (not the engine): nothing is
// drawn, heard or loaded; each part keeps the state that the game sets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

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

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Texture mainTexture { get; set; }
        public bool enableInstancing { get; set; }

        public Material(Material source = null)
        {
            if (source == null) return;
            values = new Dictionary<string, object>(source.values);
            mainTexture = source.mainTexture;
            enableInstancing = source.enableInstancing;
        }

        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out object v) ? (Color)v : default;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out object v) ? (float)v : 0;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public Vector4 GetVector(string name) => values.TryGetValue(name, out object v) ? (Vector4)v : default;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.GetValueOrDefault(name);
    }

    public static class Graphics
    {
        /// <summary>Draws nothing: the source becomes the material's main texture and the destination the
        /// active target.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            mat.mainTexture = source;
            RenderTexture.active = dest;
        }
    }

    public class Renderer : Component
    {
        Material _material;
        Dictionary<string, Color> _block = new Dictionary<string, Color>();
        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>This renderer's own copy of the shared material, made on first use.</summary>
        public Material material => _material ??= new Material(sharedMaterial);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _block = new Dictionary<string, Color>(properties.colors);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.colors = new Dictionary<string, Color>(_block);
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// This stub holds just two points and has no positionCount, while Unity's line holds as
        /// many points as positionCount sets.
        /// </summary>
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector4 border;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Light : Behaviour { }

    /// <summary>Play sets isPlaying and Stop clears it; nothing is heard or shown.</summary>
    public class Playback : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Playback { }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Playback
    {
        public AudioClip clip;

        /// <summary>Plays the clip from a new object at the position, which is destroyed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var source = new GameObject("Clip at point").AddComponent<AudioSource>();
            source.transform.position = position;
            source.clip = clip;
            source.Play();
            Destroy(source.gameObject, clip.length);
        }
    }

    public class Animation : Playback { }

    /// <summary>Perspective, 60 degrees, 800x600 pixels.</summary>
    public class Camera : Behaviour
    {
        const float fieldOfView = 60;
        const int pixelWidth = 800, pixelHeight = 600;

        /// <summary>
        /// Here any enabled camera on an active object counts, taking the first in component order;
        /// Unity's Camera.main returns only a camera tagged MainCamera.
        /// </summary>
        public static Camera main =>
            Host.Components.OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy);

        /// <summary>The screen point's z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = System.MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2) * position.z;
            float halfWidth = halfHeight * pixelWidth / pixelHeight;
            var local = new Vector3((position.x / pixelWidth * 2 - 1) * halfWidth, (position.y / pixelHeight * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>
        /// This ray starts at the camera's own position, while Unity's starts on the near clip
        /// plane; both point the same way.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(transform.position, ScreenToWorldPoint(new Vector3(position.x, position.y, 1)) - transform.position);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class CanvasRenderer
    {
        float alpha = 1;
        public void SetAlpha(float value) => alpha = value;
        public float GetAlpha() => alpha;
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
        public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer();

        /// <summary>Sets the target alpha at once.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Playback { }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Records the loaded scene's name; no scene is written.</summary>
    public static class SceneManager
    {
        internal static string loaded;
        public static void LoadScene(string sceneName) => loaded = sceneName;
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        /// <summary>The sprite's rect less its border, over its texture's size.</summary>
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            float width = sprite.texture.width, height = sprite.texture.height;
            return new Vector4((sprite.rect.x + sprite.border.x) / width, (sprite.rect.y + sprite.border.y) / height,
                (sprite.rect.xMax - sprite.border.z) / width, (sprite.rect.yMax - sprite.border.w) / height);
        }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute { }
}

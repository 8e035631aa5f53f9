// Stand-in for Unity's engine (not Unity): camera (perspective, fieldOfView 60, over the screen),
// canvas, sprites and textures, audio (nothing is heard), the UI and TextMeshPro holders (nothing
// is drawn) and UnityEvent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Texture : Object { }
    public enum RenderTextureFormat { ARGB32 }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { name = "RenderTexture " + width + "x" + height; }
    }
    public class TrailRenderer : Component { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        bool playing;
        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// isPlaying stays true until Stop here, even after a clip that does not loop would end; in
        /// Unity it turns false at the clip's end.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get { return Engine.Live().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        float Tan { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = (2f * pos.x / Screen.width - 1f) * Tan * Aspect, y = (2f * pos.y / Screen.height - 1f) * Tan;
            // The ray starts at the camera's position here, where Unity starts it on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (local.z * Tan * Aspect) + 1f) / 2f * Screen.width, (local.y / (local.z * Tan) + 1f) / 2f * Screen.height, local.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
        /// <summary>
        /// Does nothing here; Unity brings the layout of every canvas up to date.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Behaviour { public Texture texture; }
    public class Text : Behaviour { public string text = ""; }
    public class ScrollRect : Behaviour { }
    public class Scrollbar : Behaviour { public float value; }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.RemoveAll(l => l == call); }

        // Listeners added or removed while it runs take effect from the next call, as in Unity.
        public void Invoke() { foreach (UnityAction listener in listeners.ToArray()) listener(); }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour { public string text = ""; }
}

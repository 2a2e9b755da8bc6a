// Part of the engine stand-in: Camera, renderers, sprites, textures, fonts, Animator (no controller), audio (state and timing only).
using System;
using System.Text;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;

        /// <summary>Orthographic projection onto the screen in pixels; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            // Camera rotation and the orthographic flag are ignored, so the projection is always
            // orthographic along world axes, unlike Unity, which applies the camera's rotation and
            // a perspective projection when orthographic is false.
            var d = p - transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * Screen.width / Screen.height;
            return new Vector3((d.x / halfW * 0.5f + 0.5f) * Screen.width, (d.y / halfH * 0.5f + 0.5f) * Screen.height, d.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1, 1);
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class Font : Object { }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        public int shortNameHash;
        public float normalizedTime;
        public bool IsName(string name) { return Animator.StringToHash(name) == shortNameHash; }
    }

    /// <summary>An Animator without a controller: it never plays a state, so the game keeps its own clock.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool logWarnings = true;
        public bool isInitialized { get { return runtimeAnimatorController != null; } }
        AnimatorStateInfo _state;

        public static int StringToHash(string name)
        {   // CRC-32 of the name
            uint crc = 0xffffffff;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xedb88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }
        /// <summary>
        /// HasState answers false even when a controller is assigned, unlike Unity, which looks the
        /// state up in the controller.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) { return false; }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return _state; }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }
        public void CrossFade(string stateName, float fade, int layer, float normalizedTime) { CrossFade(StringToHash(stateName), fade, layer, normalizedTime); }
        public void CrossFade(int stateHash, float fade, int layer, float normalizedTime)
        {
            if (runtimeAnimatorController == null) { if (logWarnings) Debug.LogWarning("Animator is not playing an AnimatorController"); return; }
            _state.shortNameHash = stateHash; _state.normalizedTime = normalizedTime;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds; set by the bundle reader.</summary>
        public float length { get; set; }
    }

    /// <summary>No sound: keeps the clip, volume, loop and play state; its time runs with the frames.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool _playing, _paused;
        float _start, _pausedAt;

        float played { get { return (_paused ? _pausedAt : Time.unscaledTime) - _start; } }
        public bool isPlaying
        {
            get
            {
                if (_playing && !loop && (clip == null || played >= clip.length)) _playing = false;
                return _playing && !_paused && isActiveAndEnabled;
            }
        }
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            _playing = true; _paused = false; _start = Time.unscaledTime;
        }
        public void Stop() { _playing = _paused = false; }
        public void Pause() { if (_playing && !_paused) { _paused = true; _pausedAt = Time.unscaledTime; } }
        public void UnPause() { if (_paused) { _paused = false; _start += Time.unscaledTime - _pausedAt; } }
    }
}

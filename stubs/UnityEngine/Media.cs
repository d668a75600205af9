// Stand-in for the engine's rendering and media components: Renderer, MeshRenderer, SpriteRenderer,
// ParticleSystem, AudioSource, AudioClip, Camera and WWW. No pixels or sound are produced: each keeps
// the state the game reads back (enabled, colour, clip, volume, whether a sound plays).
using System;
using System.IO;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    // Particles are only drawn, and nothing is drawn here: the game starts, stops and advances its systems
    // and reads nothing back, so these calls change nothing.
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public void Play() { }
        public void Stop() { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0 || channels <= 0 || lengthSamples < 0) throw new ArgumentException("Invalid clip format");
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    // Plays in real time; pitch changes the speed (a clip of length L at pitch p lasts L/|p|).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        float m_clipEnd = -1f, m_oneShotEnd = -1f;
        bool m_playing;

        public bool isPlaying
        {
            get
            {
                float now = Time.realtimeSinceStartup;
                if (!enabled || !gameObject.activeInHierarchy) return false;
                return m_playing && clip != null && (loop || now < m_clipEnd) || now < m_oneShotEnd;
            }
        }

        float EndOf(AudioClip c) => Time.realtimeSinceStartup + c.length / Math.Max(Math.Abs(pitch), 1e-3f);

        public void Play()
        {
            m_playing = clip != null && enabled && gameObject.activeInHierarchy;
            if (m_playing) m_clipEnd = EndOf(clip);
        }

        public void Stop()
        {
            m_playing = false;
            m_oneShotEnd = -1f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            m_oneShotEnd = Math.Max(m_oneShotEnd, EndOf(clip));
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        static Vector3 Centre => new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        // One world unit is one pixel; the screen centre shows what the camera looks at; z is the camera's.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 w = transform.position + (p - Centre);
            w.z = transform.position.z;
            return w;
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 p = w - transform.position + Centre;
            p.z = w.z - transform.position.z;
            return p;
        }
    }

    // Nothing is fetched: a coroutine yielding it resumes the next frame, and the clip it gives is a placeholder.
    public class WWW
    {
        public string url { get; }

        public WWW(string url) { this.url = url; }

        // The placeholder clip is named after the file; no sound data exists.
        public AudioClip GetAudioClip(bool threeD = false)
        {
            string name = Path.GetFileNameWithoutExtension(url ?? "");
            return AudioClip.Create(name, 0, 1, 44100, false);
        }
    }
}

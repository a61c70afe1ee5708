// Stand-in for UnityEngine's built-in components, kept as plain state: AudioSource, Animator (with a
// table of timed animation events), Rigidbody2D, Collider2D, ParticleSystem and its modules,
// renderers, CanvasGroup and Camera. Nothing is drawn, heard or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;

        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// volumeScale is ignored in this stub, and only the clip is recorded, unlike Unity, which
        /// plays the clip at its volume scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            lastOneShot = clip;
        }
    }

    public class Animator : Behaviour
    {
        // What a clip's animation event does: after a trigger, a message sent a given time later.
        [Serializable]
        public class AnimationEvent
        {
            public string trigger;
            public float time;
            public string message;
        }

        public List<AnimationEvent> events = new List<AnimationEvent>();
        public string lastTrigger { get; private set; }
        readonly Dictionary<string, int> _integers = new Dictionary<string, int>();

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            foreach (AnimationEvent e in events)
            {
                if (e.trigger != name) continue;
                string message = e.message;
                World.Schedule(this, e.time, () =>
                {
                    if (gameObject.activeInHierarchy) gameObject.SendMessage(message);
                });
            }
        }

        /// <summary>
        /// The value is only stored in this stub, unlike Unity, where integer parameters feed the
        /// Animator Controller's transition conditions.
        /// </summary>
        public void SetInteger(string name, int value)
        {
            _integers[name] = value;
        }
    }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
    }

    public struct MinMaxCurve
    {
        public float constant;

        public static implicit operator MinMaxCurve(float value)
        {
            return new MinMaxCurve { constant = value };
        }
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem _system;

            public int maxParticles
            {
                get { return _system._maxParticles; }
                set { _system._maxParticles = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return _system._startSpeed; }
                set { _system._startSpeed = value; }
            }

            public MinMaxCurve gravityModifier
            {
                get { return _system._gravityModifier; }
                set { _system._gravityModifier = value; }
            }
        }

        public struct EmissionModule
        {
            internal ParticleSystem _system;

            public MinMaxCurve rateOverTime
            {
                get { return _system._rateOverTime; }
                set { _system._rateOverTime = value; }
            }
        }

        internal int _maxParticles = 1000;
        internal MinMaxCurve _startSpeed = 5f, _gravityModifier = 0f, _rateOverTime = 10f;

        public bool isPlaying { get; private set; }

        public MainModule main
        {
            get { return new MainModule { _system = this }; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule { _system = this }; }
        }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public int sortingOrder;

        /// <summary>
        /// Reading material here gives the shared material itself, unlike Unity, which gives a copy
        /// of it owned by this renderer.
        /// </summary>
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The Camera component's enabled flag is not checked in this stub, unlike Unity, where
        /// Camera.main is the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
                return cameras.Length > 0 ? cameras[0].GetComponent<Camera>() : null;
            }
        }
    }

    public enum TextAnchor
    {
        MiddleCenter,
        MiddleRight
    }
}

namespace UnityEngine.SceneManagement
{
    // The scripts name this namespace; the single scene is built by the host, so nothing is loaded.
    public static class SceneManager
    {
    }
}

// A plain stand-in of the Unity engine's camera, renderers, particles, meshes, audio, UI, events
// and analytics (not Unity's code): plain data, with the camera maths and the audio clock computed
// for real; nothing is drawn or heard. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Orthographic, looking along its forward.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// In this stub the aspect is read-only and always the screen's width over its height;
        /// Unity's Camera also lets it be set.
        /// </summary>
        public float aspect => Screen.width / (float)Screen.height;

        public Ray ScreenPointToRay(Vector3 position)
        {
            var p = ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, 0));
            return new Ray(p, transform.forward);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return transform.TransformPoint(new Vector3((position.x * 2 - 1) * orthographicSize * aspect, (position.y * 2 - 1) * orthographicSize, position.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            return new Vector3(local.x / (orthographicSize * aspect) * 0.5f + 0.5f, local.y / orthographicSize * 0.5f + 0.5f, local.z);
        }
    }

    public class Renderer : Behaviour
    {
        public int sortingOrder;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class Sprite : Object { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        readonly Dictionary<int, List<Vector4>> extraUVs = new Dictionary<int, List<Vector4>>();

        public void SetUVs(int channel, List<Vector4> uvs) => extraUVs[channel] = new List<Vector4>(uvs);

        public void Clear()
        {
            vertices = new Vector3[0];
            colors = new Color[0];
            uv = new Vector2[0];
            triangles = new int[0];
            extraUVs.Clear();
        }
    }

    public sealed class ParticleSystem : Component
    {
        MinMaxCurve startLifetime = 5;
        MinMaxCurve rateOverTime = 10;
        float angle = 25;

        /// <summary>How many particles Emit has sent out.</summary>
        public int emitted { get; private set; }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public void Emit(int count) => emitted += count;

        public struct MinMaxCurve
        {
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMax = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public float angle { get => system.angle; set => system.angle = value; }
        }
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => samples / (float)frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The channels and stream arguments are ignored here, so the clip keeps no channel
            // count, unlike Unity's clip, which reports it through its channels property.
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public static class AudioSettings
    {
        /// <summary>The audio clock, in seconds; it runs with unscaled frame time.</summary>
        public static double dspTime { get; internal set; }
    }

    /// <summary>Plays against the audio clock: nothing is heard, but what plays when is real.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public AudioMixerGroup outputAudioMixerGroup;

        /// <summary>When play starts and ends on the audio clock; NaN while stopped.</summary>
        public double scheduledStartTime { get; private set; } = double.NaN;
        public double scheduledEndTime { get; private set; } = double.PositiveInfinity;

        public void Play() => PlayScheduled(AudioSettings.dspTime);

        public void PlayScheduled(double time)
        {
            scheduledStartTime = time;
            scheduledEndTime = double.PositiveInfinity;
        }

        public void SetScheduledEndTime(double time) => scheduledEndTime = time;

        public void Stop() => scheduledStartTime = double.NaN;

        double played => (AudioSettings.dspTime - scheduledStartTime) * pitch;

        public bool isPlaying
        {
            get
            {
                // A source scheduled to start later already counts as playing.
                if (clip == null || double.IsNaN(scheduledStartTime) || AudioSettings.dspTime >= scheduledEndTime || !isActiveAndEnabled) return false;
                return loop || played < clip.length;
            }
        }

        public int timeSamples
        {
            get
            {
                if (!isPlaying || played < 0) return 0;
                long s = (long)(played * clip.frequency);
                return (int)(loop ? s % clip.samples : s);
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }

    public sealed class AudioMixer : Object
    {
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        /// <summary>The weights of the last transition, by snapshot name.</summary>
        public Dictionary<string, float> weights { get; } = new Dictionary<string, float>();

        /// <summary>
        /// An unknown name makes and keeps a new snapshot in this stub, unlike Unity, which returns
        /// null when the mixer has no snapshot of that name.
        /// </summary>
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            var s = snapshots.FirstOrDefault(x => x.name == name);
            if (s == null)
            {
                s = new AudioMixerSnapshot { name = name };
                snapshots.Add(s);
            }
            return s;
        }

        /// <summary>
        /// timeToReach is ignored: the weights are recorded at once, while Unity blends the mixer
        /// toward them over that many seconds.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            for (int i = 0; i < snapshots.Length; i++) this.weights[snapshots[i].name] = weights[i];
        }
    }

    public sealed class AudioMixerSnapshot : Object { }
}

namespace UnityEngine.Analytics
{
    /// <summary>An analytics service: the stand-in reports each event on the console.</summary>
    public static class AnalyticsEvent
    {
        public static void LevelStart(int levelIndex)
        {
            Console.WriteLine("AnalyticsEvent level_start " + levelIndex);
        }

        public static void LevelComplete(int levelIndex, IDictionary<string, object> eventData)
        {
            Console.WriteLine("AnalyticsEvent level_complete " + levelIndex + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public class BaseEventData { }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static List<T> Handlers<T>(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return new List<T>();
            return target.components.Where(c => c is T && !c.isDestroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Toggle : Behaviour
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool value;

        public bool isOn
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

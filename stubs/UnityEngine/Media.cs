// Stand-in for Unity's engine (UnityEngine): blank animation clips of a fixed length, silent audio (each
// clip that starts is logged), particle systems and box colliders. Engine advances animations and audio
// each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Animation, AudioSource, ParticleSystem and colliders with flags and timers
    /// only. Engine calls the internal Advance methods each frame, which stop a non-looping state
    /// once its time reaches its length. BoxCollider gives its scaled box as a Rect2 for 2-D tests.
    /// </summary>
    public class AnimationState
    {
        public string name { get; internal set; }
        public float length { get; internal set; }
        public float time { get; set; }
        internal bool playing;
    }

    public class Animation : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] string lastName;

        public AnimationState this[string name]
        {
            get
            {
                // An unknown name creates a state of Engine.ClipLength here, whereas Unity returns
                // null for a clip the component lacks.
                if (!states.TryGetValue(name, out AnimationState s))
                    states[name] = s = new AnimationState { name = name, length = Engine.ClipLength };
                return s;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states.Values) if (s.playing) return true;
                return false;
            }
        }

        public bool Play() => Play(lastName ?? "default");

        /// <summary>
        /// Returns true even for a name never added; Unity returns false when the clip is missing.
        /// </summary>
        public bool Play(string animation)
        {
            foreach (AnimationState s in states.Values)
                if (s.name != animation && s.playing) { s.playing = false; s.time = 0; }
            this[animation].playing = true;
            lastName = animation;
            return true;
        }

        public bool IsPlaying(string name) => states.TryGetValue(name, out AnimationState s) && s.playing;

        public void Stop()
        {
            foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0; }
        }

        public void Rewind()
        {
            foreach (AnimationState s in states.Values) s.time = 0;
        }

        internal void Advance(float dt)
        {
            foreach (AnimationState s in states.Values)
            {
                if (!s.playing) continue;
                s.time += dt;
                if (s.time >= s.length) { s.playing = false; s.time = 0; }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; }
        internal AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float position;

        public bool isPlaying => playing;

        public void Play()
        {
            if (clip == null) return;
            position = 0;
            playing = true;
            Debug.Log("[Sound] " + clip.name + (volume == 0 ? " muted" : ""));
        }

        public void Pause() { playing = false; }

        public void Stop() { playing = false; position = 0; }

        internal void Advance(float dt)
        {
            if (!playing) return;
            if (!enabled || !gameObject.activeInHierarchy || clip == null) { Stop(); return; }
            position += dt;
            if (position < clip.length) return;
            if (loop) position = clip.length > 0 ? position % clip.length : 0;
            else Stop();
        }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        /// <summary>
        /// Only sets the flag; nothing is emitted or simulated, unlike Unity.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual Rect2 WorldRect() => new Rect2(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal override Rect2 WorldRect()
        {
            Vector3 scale = transform.lossyScale;
            return new Rect2(transform.position + Transform.Mul(center, scale), Transform.Mul(size, scale));
        }
    }

    // World box of a collider; x/y are used for overlap and hit tests.
    internal struct Rect2
    {
        public Vector3 center, size;
        public Rect2(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public bool Empty => size.x == 0 || size.y == 0;

        public bool Contains(Vector3 p) =>
            Math.Abs(p.x - center.x) <= Math.Abs(size.x) / 2 && Math.Abs(p.y - center.y) <= Math.Abs(size.y) / 2;

        public bool Overlaps(Rect2 o) =>
            Math.Abs(center.x - o.center.x) < (Math.Abs(size.x) + Math.Abs(o.size.x)) / 2 &&
            Math.Abs(center.y - o.center.y) < (Math.Abs(size.y) + Math.Abs(o.size.y)) / 2;
    }
}

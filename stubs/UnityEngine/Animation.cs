// Stand-in for Unity's engine (UnityEngine): legacy Animation, AnimationState, AnimationClip, WrapMode.
// Nothing is sampled: each named clip has a length, and a playing clip's time runs with game time
// (Time.time, scaled), stopping, looping or holding at its end by its wrap mode.
using System;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class AnimationClip : Object
    {
        /// <summary>
        /// The length can be set here, while Unity's AnimationClip.length is read-only.
        /// </summary>
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;
        public AnimationClip() { }
        public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default) { this.name = name; this.length = length; this.wrapMode = wrapMode; }
    }

    public class Animation : Behaviour
    {
        // a state per clip, plain values (copied with the component)
        internal struct Entry
        {
            public string name;
            public AnimationClip clip;
            public WrapMode wrap;
            public float speed, weight, start, time;   // playing: time = (Time.time - start) * speed; stopped: time held
            public bool playing;
        }
        internal Entry[] m_entries = new Entry[0];
        public AnimationClip clip { get; set; }                // the default clip, for Play()
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        internal int Index(string name) => Array.FindIndex(m_entries, e => e.name == name);

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = Index(newName);
            var e = new Entry { name = newName, clip = clip, wrap = WrapMode.Default, speed = 1f, weight = 1f };
            if (i < 0) { Array.Resize(ref m_entries, m_entries.Length + 1); i = m_entries.Length - 1; }
            m_entries[i] = e;
            if (this.clip == null) this.clip = clip;
        }
        public void RemoveClip(string clipName)
        {
            int i = Index(clipName);
            if (i >= 0) m_entries = Array.FindAll(m_entries, e => e.name != clipName);
        }
        public int GetClipCount() => m_entries.Length;
        public AnimationClip GetClip(string name) { int i = Index(name); return i < 0 ? null : m_entries[i].clip; }

        public AnimationState this[string name] => Index(name) < 0 ? null : new AnimationState(this, name);

        internal WrapMode WrapOf(int i)
        {
            WrapMode w = m_entries[i].wrap;
            if (w == WrapMode.Default) w = wrapMode;
            if (w == WrapMode.Default && m_entries[i].clip != null) w = m_entries[i].clip.wrapMode;
            return w == WrapMode.Default ? WrapMode.Once : w;
        }
        internal float Length(int i) => m_entries[i].clip != null ? m_entries[i].clip.length : 0f;

        // time now, and whether it is still playing (Once/Clamp stop at the end and rewind, as Unity)
        internal float TimeOf(int i, out bool playing)
        {
            ref Entry e = ref m_entries[i];
            playing = e.playing;
            if (!e.playing) return e.time;
            float t = (Time.time - e.start) * e.speed, len = Length(i);
            if (WrapOf(i) == WrapMode.Once && (e.speed >= 0f ? t >= len : t <= 0f)) { playing = false; return 0f; }
            return t;
        }
        internal void SetTime(int i, float t)
        {
            ref Entry e = ref m_entries[i];
            if (e.playing) e.start = Time.time - (e.speed != 0f ? t / e.speed : 0f); else e.time = t;
            if (e.playing && e.speed == 0f) e.time = t;
        }
        internal void Settle(int i)   // a finished Once clip becomes stopped
        {
            float t = TimeOf(i, out bool playing);
            if (m_entries[i].playing && !playing) { m_entries[i].playing = false; m_entries[i].time = 0f; }
        }

        public bool isPlaying { get { for (int i = 0; i < m_entries.Length; i++) if (IsPlaying(i)) return true; return false; } }
        public bool IsPlaying(string name) { int i = Index(name); return i >= 0 && IsPlaying(i); }
        bool IsPlaying(int i) { TimeOf(i, out bool p); return p; }

        // plays the clip (from its start unless it is already playing), stopping the others
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string name)
        {
            int i = Index(name);
            if (i < 0) { Debug.LogWarning($"The animation state {name} could not be played because it couldn't be found!"); return false; }
            // Every other clip stops and rewinds, since there are no layers here. Unity's Play in
            // its default mode stops only the clips in the same layer.
            for (int j = 0; j < m_entries.Length; j++) if (j != i) { m_entries[j].playing = false; m_entries[j].time = 0f; }
            Settle(i);
            if (!m_entries[i].playing)
            {
                float t = m_entries[i].time;
                m_entries[i].playing = true;
                SetTime(i, t);
            }
            return true;
        }
        /// <summary>
        /// Both forms only call Play, so the named clip takes over at once and the others stop at
        /// once. Unity instead fades them in and out over fadeLength, which defaults to 0.3 seconds
        /// in the one-argument form.
        /// </summary>
        public void CrossFade(string name) => Play(name);
        public void CrossFade(string name, float fadeLength) => Play(name);

        public void Stop() { for (int i = 0; i < m_entries.Length; i++) { m_entries[i].playing = false; m_entries[i].time = 0f; } }
        public void Stop(string name) { int i = Index(name); if (i >= 0) { m_entries[i].playing = false; m_entries[i].time = 0f; } }
        public void Rewind() { for (int i = 0; i < m_entries.Length; i++) SetTime(i, 0f); }
        public void Rewind(string name) { int i = Index(name); if (i >= 0) SetTime(i, 0f); }
    }

    // A view of one clip's state in its Animation.
    public class AnimationState
    {
        readonly Animation m_animation;
        readonly string m_name;
        internal AnimationState(Animation animation, string name) { m_animation = animation; m_name = name; }
        int I => m_animation.Index(m_name);

        public string name => m_name;
        public AnimationClip clip => m_animation.m_entries[I].clip;
        public float length => m_animation.Length(I);
        public bool enabled
        {
            get { m_animation.TimeOf(I, out bool p); return p; }
            set { int i = I; m_animation.Settle(i); if (value != m_animation.m_entries[i].playing) { float t = m_animation.TimeOf(i, out _); m_animation.m_entries[i].playing = value; m_animation.m_entries[i].time = t; m_animation.SetTime(i, t); } }
        }
        public float time { get => m_animation.TimeOf(I, out _); set => m_animation.SetTime(I, value); }
        public float normalizedTime
        {
            get { float len = length; return len > 0f ? time / len : 0f; }
            set => time = value * length;
        }
        public float speed
        {
            get => m_animation.m_entries[I].speed;
            set { int i = I; float t = m_animation.TimeOf(i, out _); m_animation.m_entries[i].speed = value; m_animation.SetTime(i, t); }
        }
        public float normalizedSpeed { get => length > 0f ? speed * length : 0f; set => speed = length > 0f ? value / length : value; }
        public WrapMode wrapMode { get => m_animation.WrapOf(I); set => m_animation.m_entries[I].wrap = value; }
        /// <summary>
        /// Weight is stored and returned but blends nothing, because no pose is ever sampled.
        /// </summary>
        public float weight { get => m_animation.m_entries[I].weight; set => m_animation.m_entries[I].weight = value; }
    }
}

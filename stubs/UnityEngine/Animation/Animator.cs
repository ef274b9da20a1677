// Stand-in for UnityEngine.Animator: no controller is evaluated; the played state's time passes with scaled time
// (one second a pass, or the length a view gives the state), a Play taking effect at the next frame as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>A state's length and looping, as a view may give them.</summary>
        [Serializable]
        public class State { public string name; public float length = 1f; public bool loop; }

        [SerializeField] List<State> m_States = new List<State>();
        string current = "", pending;
        float start, played, advanced;   // state start (Time.time), Play's time, time added by Update(dt)
        int playFrame;

        public bool keepAnimatorStateOnDisable { get; set; }

        void Awake() { current = m_States.Count > 0 ? m_States[0].name : ""; start = Time.time; }
        void OnEnable() { if (!keepAnimatorStateOnDisable) { current = m_States.Count > 0 ? m_States[0].name : ""; start = Time.time; advanced = 0f; pending = null; } }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            pending = stateName;
            played = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime * Find(stateName).length);
            playFrame = Time.frameCount;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Settle();
            string name = Hash(current) == stateNameHash || Hash("Base Layer." + current) == stateNameHash ? current : null;
            foreach (var s in m_States) if (Hash(s.name) == stateNameHash || Hash("Base Layer." + s.name) == stateNameHash) name = s.name;
            if (name == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            Play(name, layer, normalizedTime);
        }

        /// <summary>No controller: a trigger plays the state of its name, as the game's controllers name each motion's trigger and state alike.</summary>
        public void SetTrigger(string name) => Play(name);

        /// <summary>Evaluates now: a pending Play takes effect and the state advances by deltaTime.</summary>
        public void Update(float deltaTime)
        {
            if (pending != null) playFrame = -1;
            Settle();
            advanced += deltaTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Settle();
            var s = Find(current);
            float t = Time.time - start + advanced;
            return new AnimatorStateInfo(current, s.length, s.length > 0f ? t / s.length : 0f, Hash("Base Layer." + current));
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            Settle();
            var s = Find(current);
            return new[] { new AnimatorClipInfo(new AnimationClip(current, s.loop)) };
        }

        void Settle()
        {
            if (pending == null || Time.frameCount <= playFrame) return;
            current = pending; pending = null; start = played; advanced = 0f;
        }

        State Find(string name) => m_States.Find(s => s.name == name) ?? new State { name = name };

        static int Hash(string s)
        {
            uint h = 2166136261;
            foreach (char c in s) h = (h ^ c) * 16777619;
            return (int)h;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state, float length, float normalizedTime, int fullPathHash)
        {
            this.state = state; this.length = length; this.normalizedTime = normalizedTime; this.fullPathHash = fullPathHash;
        }
        public float length { get; }
        public float normalizedTime { get; }
        public int fullPathHash { get; }
        public bool IsName(string name) => name == state || name == "Base Layer." + state;
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }
        public AnimationClip clip { get; }
    }

    public class AnimationClip : Object
    {
        internal AnimationClip(string name, bool loop) { this.name = name; isLooping = loop; }
        public bool isLooping { get; }
    }

    /// <summary>Stand-in for the legacy Animation component: its clip plays for one second of scaled time, or the length a view gives.</summary>
    public class Animation : Behaviour
    {
        [SerializeField] float m_Length = 1f;
        float playedAt = float.NegativeInfinity;

        public bool Play() { playedAt = Time.time; return true; }
        public bool isPlaying => Time.time - playedAt < m_Length;
    }
}

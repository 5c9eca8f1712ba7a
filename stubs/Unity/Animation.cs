// Stand-in for the Unity engine's animation: Animator, the legacy Animation and their clips. No
// state machine runs; the calls are recorded, and the current state is the last one played or
// triggered, which is how the code's controllers name their states.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
        public AnimationClip[] animationClips { get; protected set; } = Array.Empty<AnimationClip>();
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => !string.IsNullOrEmpty(this.name) && this.name == name;
    }

    public sealed class Animator : Behaviour
    {
        private readonly List<string> _recorded = new List<string>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private string _state;

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get; set; } = 1;

        /// <summary>Host: every call made, oldest first ("SetTrigger Hover", "SetBool Open True", "Play Loading").</summary>
        public IReadOnlyList<string> recorded => _recorded;

        /// <summary>Host: triggers set and not yet reset.</summary>
        public IReadOnlyCollection<string> pendingTriggers => _triggers;

        public void SetTrigger(string name)
        {
            _recorded.Add("SetTrigger " + name);
            _triggers.Add(name);
            _state = name;
        }

        public void ResetTrigger(string name)
        {
            if (_triggers.Remove(name)) _recorded.Add("ResetTrigger " + name);
        }

        public void SetBool(string name, bool value)
        {
            _recorded.Add($"SetBool {name} {value}");
            _bools[name] = value;
        }

        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _recorded.Add("Play " + stateName);
            _state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = _state };

        public void Update(float deltaTime) { }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
    }

    /// <summary>A clip's length is its last key; without curves, the last event's time.</summary>
    public sealed class AnimationClip : Object
    {
        private AnimationEvent[] _events = Array.Empty<AnimationEvent>();
        private float _length;

        public float length => Math.Max(_length, _events.Length == 0 ? 0 : _events.Max(e => e.time));
        public float frameRate { get; set; } = 60;
        public bool legacy { get; set; }

        public AnimationEvent[] events
        {
            get => _events.ToArray();
            set => _events = value?.OrderBy(e => e.time).ToArray() ?? Array.Empty<AnimationEvent>();
        }

        public void AddEvent(AnimationEvent evt) => events = _events.Append(evt).ToArray();

        /// <summary>A curve that ends at the given time sets the length, as its last key would.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            var end = curve?.keys?.Length > 0 ? curve.keys.Max(k => k.time) : 0;
            _length = Math.Max(_length, end);
        }
    }

    /// <summary>The legacy player: plays its clip for the clip's length.</summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;
        private float _until = -1;

        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }
        public bool isPlaying => _until >= 0 && Time.time < _until;

        public bool Play()
        {
            if (m_Animation == null) return false;
            _until = Time.time + m_Animation.length;
            return true;
        }

        public void Stop() => _until = -1;
    }
}

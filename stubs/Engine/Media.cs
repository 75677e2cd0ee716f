// Stand-in for the Unity engine (for the player): animator with player-declared states, audio, particles, canvas.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        class State { public string name, next; public float length; public StateMachineBehaviour[] behaviours; }
        List<State> states = new List<State>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] State cur;
        [NonSerialized] float t;

        // Driver: the first state added is the default one.
        public void AddState(string name, float length = 0f, string next = null, params StateMachineBehaviour[] behaviours) =>
            states.Add(new State { name = name, length = length, next = next, behaviours = behaviours });
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void Play(string stateName) => PlayInFixedTime(stateName);
        public void PlayInFixedTime(string stateName)
        {
            var s = states.Find(x => x.name == stateName);
            if (s == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            // The switch, with its exit and enter callbacks, happens at once inside this call,
            // whereas Unity applies Play at the animator's next update.
            Exit();
            if (cur == null) Enter(s);
        }

        internal void Tick()
        {
            if (cur == null) { if (states.Count > 0) Enter(states[0]); return; }
            t += Time.deltaTime;
            if (cur.length > 0 && t >= cur.length - 1e-4f && cur.next != null)
            {
                var n = states.Find(x => x.name == cur.next);
                Exit();
                if (cur == null && n != null) Enter(n);
            }
        }
        void Enter(State s)
        {
            cur = s;
            t = 0;
            foreach (var b in s.behaviours) b.OnStateEnter(this, default(AnimatorStateInfo), 0);
        }
        // A callback may switch the state itself; the caller then does not enter its own target.
        void Exit()
        {
            var s = cur;
            cur = null;
            if (s != null) foreach (var b in s.behaviours) b.OnStateExit(this, default(AnimatorStateInfo), 0);
        }
        internal override void Cloned()
        {
            states = new List<State>(states);
            bools = new Dictionary<string, bool>(bools);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only a flag is kept: no sound plays, and isPlaying stays true until Stop. In Unity a
        /// clip that is not looping ends by itself.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}

// Stand-in for the Unity engine (not Unity itself): the Animator driven by a host-given controller, and legacy Animation clips.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    /// <summary>
    /// The stand-in of the controller asset, built by the host: for each layer a default state, the
    /// states with their own forward root-motion speed, and transitions from a state (or from any state)
    /// taken when a condition on the parameters holds or when the state has lasted a set time.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal class State { public string name; public float rootSpeed; }
        internal class Transition { public string from, to; public Func<Animator, bool> when; public float after = -1f; }
        internal class Layer { public string name, defaultState; public List<State> states = new List<State>(); public List<Transition> transitions = new List<Transition>(); }
        internal List<Layer> layers = new List<Layer>();

        public RuntimeAnimatorController AddLayer(string name, string defaultState)
        {
            layers.Add(new Layer { name = name, defaultState = defaultState });
            return AddState(defaultState);
        }
        /// <summary>Adds a state to the last layer.</summary>
        public RuntimeAnimatorController AddState(string name, float rootSpeed = 0f)
        {
            layers[layers.Count - 1].states.Add(new State { name = name, rootSpeed = rootSpeed });
            return this;
        }
        /// <summary>A transition on the last layer; from null is any state; after is the time the state must have lasted.</summary>
        public RuntimeAnimatorController AddTransition(string from, string to, Func<Animator, bool> when, float after = -1f)
        {
            layers[layers.Count - 1].transitions.Add(new Transition { from = from, to = to, when = when, after = after });
            return this;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] string[] current;
        [NonSerialized] float[] stateTime, weights;

        public int layerCount { get { return runtimeAnimatorController == null ? 0 : runtimeAnimatorController.layers.Count; } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        T Get<T>(string name) { object v; return parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
        public bool GetBool(string name) { return Get<bool>(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetLayerWeight(int layer, float weight) { Init(); weights[layer] = weight; }

        void Init()
        {
            if (current != null || runtimeAnimatorController == null) return;
            int n = layerCount;
            current = runtimeAnimatorController.layers.Select(l => l.defaultState).ToArray();
            stateTime = new float[n];
            weights = new float[n];
            if (n > 0) weights[0] = 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            Init();
            if (current == null || layer >= current.Length) return new AnimatorStateInfo();
            return new AnimatorStateInfo { nameHash = StringToHash(runtimeAnimatorController.layers[layer].name + "." + current[layer]) };
        }
        /// <summary>
        /// Always false, so no state is ever reported as mid-transition; in Unity this is true
        /// while a transition blends between two states.
        /// </summary>
        public bool IsInTransition(int layer) { return false; }

        float RootSpeed
        {
            get
            {
                Init();
                if (current == null || current.Length == 0) return 0f;
                var state = runtimeAnimatorController.layers[0].states.FirstOrDefault(s => s.name == current[0]);
                return state == null ? 0f : state.rootSpeed;
            }
        }
        /// <summary>
        /// Root motion here is the forward speed set for the current layer 0 state, times the frame
        /// time, with rotation left unchanged; Unity derives both from the playing clips.
        /// </summary>
        public Vector3 rootPosition { get { return transform.position + transform.forward * (RootSpeed * Time.deltaTime); } }
        public Quaternion rootRotation { get { return transform.rotation; } }

        internal void Step(float dt)
        {
            Init();
            if (current == null) return;
            for (int i = 0; i < current.Length; i++)
            {
                stateTime[i] += dt * speed;
                foreach (var t in runtimeAnimatorController.layers[i].transitions)
                {
                    if (t.to == current[i] || (t.from != null && t.from != current[i])) continue;
                    if (t.after >= 0f && stateTime[i] < t.after) continue;
                    if (t.when != null && !t.when(this)) continue;
                    // The state switches at once with no blend, whereas Unity blends over the
                    // transition's duration.
                    current[i] = t.to;
                    stateTime[i] = 0f;
                    break;
                }
            }
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        public string name;
        public float time;
        public float length;
        public float speed = 1f;
    }

    /// <summary>Legacy animation: clips by name; the playing clip's time advances.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        [NonSerialized] Dictionary<string, AnimationState> states;
        [NonSerialized] AnimationState playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            clip.name = newName;
            clips = clips.Concat(new[] { clip }).ToArray();
            states = null;
        }
        public AnimationState this[string name]
        {
            get
            {
                if (states == null) states = clips.ToDictionary(c => c.name, c => new AnimationState { name = c.name, length = c.length });
                AnimationState s;
                return states.TryGetValue(name, out s) ? s : null;
            }
        }
        /// <summary>
        /// Stays true once a clip has played, because nothing stops it at its length; in Unity a
        /// clip that does not loop stops at its end and this turns false.
        /// </summary>
        public bool isPlaying { get { return playing != null; } }
        public bool Play(string name) { AnimationState s = this[name]; if (s == null) return false; s.time = 0f; playing = s; return true; }
        /// <summary>
        /// No fade happens: the clip restarts at time 0 at once, whereas Unity fades it in over a
        /// default of 0.3 s.
        /// </summary>
        public void CrossFade(string name) { Play(name); }
        internal void Step(float dt) { if (playing != null) playing.time += dt * playing.speed; }
    }
}

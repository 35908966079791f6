// A stand-in for Unity's Animator and state machine behaviours; not Unity. There are no controller assets: the
// host builds a RuntimeAnimatorController (the stand-in's own type, with its own AnimatorState and
// AnimatorTransition) and hands it to the Animator, which plays it once a frame the way Unity's Animator does:
// it takes transitions, calls the states' behaviours and sends the animation events to its GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        private readonly Dictionary<AnimatorState, StateMachineBehaviour[]> behaviours = new Dictionary<AnimatorState, StateMachineBehaviour[]>();

        [SerializeField] private RuntimeAnimatorController controller;
        private AnimatorState current;
        private float time;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                current = null;
                behaviours.Clear();
            }
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => bools[id] = true;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        /// <summary>
        /// Weights are stored but nothing reads them, so a layer's weight never changes playback
        /// here, unlike Unity.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

        /// <summary>
        /// The layer index is ignored. A looping state wraps its time by one length, so
        /// normalizedTime does not count finished loops in its integer part as Unity's does.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => current == null ? default : new AnimatorStateInfo(current.name, time / current.length);

        /// <summary>One frame of the controller: a transition that holds, else the current state's time moves on.</summary>
        internal void Play(float deltaTime)
        {
            if (current == null)
            {
                Enter(controller.states[0]);
                return;
            }
            var transition = controller.transitions.FirstOrDefault(t => (t.from == null || t.from == current.name) && Holds(t));
            if (transition != null)
            {
                if (transition.mode == AnimatorConditionMode.Trigger) bools[StringToHash(transition.parameter)] = false;
                // The switch is immediate, with no blend or exit time, unlike Unity's transitions.
                GoTo(transition.to);
                return;
            }
            var state = current;
            float before = time;
            time += deltaTime;
            foreach (var behaviour in BehavioursOf(state))
                Call(() => behaviour.OnStateUpdate(this, new AnimatorStateInfo(state.name, time / state.length), 0));
            SendEvents(state, before, time);
            if (time < state.length || destroyed) return;
            if (state.loop)
            {
                time -= state.length;
                SendEvents(state, 0, time);
            }
            else if (state.nextStateName != null) GoTo(state.nextStateName);
        }

        private bool Holds(AnimatorTransition transition)
        {
            int id = StringToHash(transition.parameter);
            float value = floats.TryGetValue(id, out var f) ? f : 0f;
            bool flag = bools.TryGetValue(id, out var b) && b;
            switch (transition.mode)
            {
                case AnimatorConditionMode.Greater:
                    return value > transition.threshold;
                case AnimatorConditionMode.Less:
                    return value < transition.threshold;
                case AnimatorConditionMode.IfNot:
                    return !flag;
                default:
                    return flag;
            }
        }

        private void GoTo(string stateName)
        {
            var old = current;
            foreach (var behaviour in BehavioursOf(old))
                Call(() => behaviour.OnStateExit(this, new AnimatorStateInfo(old.name, time / old.length), 0));
            if (!destroyed) Enter(controller.states.First(s => s.name == stateName));
        }

        private void Enter(AnimatorState state)
        {
            current = state;
            time = 0;
            foreach (var behaviour in BehavioursOf(state))
                Call(() => behaviour.OnStateEnter(this, new AnimatorStateInfo(state.name, 0), 0));
        }

        private void SendEvents(AnimatorState state, float from, float to)
        {
            // Events call their function with no argument; Unity's can pass a float, int, string
            // or object to the receiver.
            foreach (var animationEvent in state.events)
                if (animationEvent.time >= from && animationEvent.time < to && !destroyed) gameObject.SendMessage(animationEvent.functionName);
        }

        /// <summary>This Animator's own instances of the state's behaviours, as Unity makes them.</summary>
        private StateMachineBehaviour[] BehavioursOf(AnimatorState state)
        {
            if (!behaviours.TryGetValue(state, out var own))
                behaviours[state] = own = state.behaviours.Select(b => Instantiate(b)).ToArray();
            return own;
        }

        private static void Call(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Host.Report(e);
            }
        }
    }

    /// <summary>
    /// Keeps only the short name hash and normalized time; Unity's also reports length, loop flag,
    /// speed and full path hash.
    /// </summary>
    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(string stateName, float normalizedTime)
        {
            shortNameHash = Animator.StringToHash(stateName);
            this.normalizedTime = normalizedTime;
        }

        public int shortNameHash { get; }
        public float normalizedTime { get; }

        public bool IsName(string name) => shortNameHash == Animator.StringToHash(name);
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>The stand-in's controller, built by the host: its states (the first is the default) and transitions.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorState> states = new List<AnimatorState>();
        internal readonly List<AnimatorTransition> transitions = new List<AnimatorTransition>();

        public AnimatorState AddState(string name, float length, params StateMachineBehaviour[] behaviours)
        {
            var state = new AnimatorState { name = name, length = length, behaviours = behaviours };
            states.Add(state);
            return state;
        }

        /// <summary>A transition from a state, or from any state when from is null; a trigger is used up by it.</summary>
        public void AddTransition(string from, string to, string parameter, AnimatorConditionMode mode = AnimatorConditionMode.Trigger, float threshold = 0)
        {
            transitions.Add(new AnimatorTransition { from = from, to = to, parameter = parameter, mode = mode, threshold = threshold });
        }
    }

    /// <summary>The stand-in's state: a length in seconds, loop or the state that follows at its end, behaviours and events.</summary>
    public class AnimatorState
    {
        public string name;
        public float length;
        public bool loop;
        public string nextStateName;
        public StateMachineBehaviour[] behaviours;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public AnimatorState Loop()
        {
            loop = true;
            return this;
        }

        public AnimatorState Then(string stateName)
        {
            nextStateName = stateName;
            return this;
        }

        public AnimatorState Event(float time, string functionName)
        {
            events.Add(new AnimationEvent { time = time, functionName = functionName });
            return this;
        }
    }

    public enum AnimatorConditionMode { Trigger, If, IfNot, Greater, Less }

    public class AnimatorTransition
    {
        public string from, to, parameter;
        public AnimatorConditionMode mode;
        public float threshold;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>Unity's legacy animation state; the scripts name it only in a using alias.</summary>
    public class AnimationState { }
}

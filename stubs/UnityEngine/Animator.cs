// Stand-in for Unity's Animator (not Unity): parameters, and a controller asset of named states, each
// with its StateMachineBehaviours and animation events. The first state is entered when the animator
// runs; SetTrigger(name) enters the state of that name on the animator's next update.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HumanBodyBones { Spine, LeftHand, RightHand }
    public enum AvatarIKGoal { LeftHand, RightHand }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // What the animator controller asset holds (in Unity it is made in the editor).
    public class RuntimeAnimatorController : Object
    {
        public class State
        {
            public string name;
            public StateMachineBehaviour[] behaviours;
            public List<(float time, string function)> events = new List<(float, string)>();
            public State AddEvent(float time, string function) { events.Add((time, function)); return this; }
        }

        public readonly List<State> states = new List<State>();

        public State AddState(string name, params StateMachineBehaviour[] behaviours)
        {
            State state = new State { name = name, behaviours = behaviours };
            states.Add(state);
            return state;
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController controller;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> instances = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
        RuntimeAnimatorController.State state, next;
        float stateTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; state = next = null; instances.Clear(); }
        }

        public string CurrentState { get { return state?.name; } }

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

        /// <summary>
        /// A trigger here switches straight to the state of that name on the next Tick; in Unity it
        /// sets a parameter that the controller's transitions read.
        /// </summary>
        public void SetTrigger(string name)
        {
            RuntimeAnimatorController.State target = controller?.states.FirstOrDefault(s => s.name == name);
            if (target != null) next = target;
        }

        /// <summary>
        /// Both IK setters do nothing in this stub; Unity moves the humanoid's IK goal during the
        /// IK pass.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }

        // A bone is the descendant named after it ("RightHand").
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return Find(transform, humanBoneId.ToString()); }

        static Transform Find(Transform parent, string name)
        {
            foreach (Transform child in parent.children)
            {
                if (child.name == name) return child;
                Transform found = Find(child, name);
                if (found != null) return found;
            }
            return null;
        }

        StateMachineBehaviour[] Behaviours(RuntimeAnimatorController.State s)
        {
            if (!instances.TryGetValue(s, out StateMachineBehaviour[] list))
                instances[s] = list = s.behaviours.Select(b => (StateMachineBehaviour)Serializer.CopyObject(b)).ToArray();
            return list;
        }

        /// <summary>
        /// normalizedTime here is the seconds spent in the state, where Unity divides by the clip's
        /// length, so 1 means one full play.
        /// </summary>
        AnimatorStateInfo Info { get { return new AnimatorStateInfo { normalizedTime = stateTime }; } }

        internal void Tick(float dt)
        {
            if (controller == null || controller.states.Count == 0) return;
            if (state == null && next == null) next = controller.states[0];
            if (next != null)
            {
                if (state != null) foreach (StateMachineBehaviour b in Behaviours(state)) b.OnStateExit(this, Info, 0);
                state = next;
                next = null;
                stateTime = 0f;
                foreach (StateMachineBehaviour b in Behaviours(state)) b.OnStateEnter(this, Info, 0);
            }
            else
            {
                float before = stateTime;
                stateTime += dt;
                foreach (StateMachineBehaviour b in Behaviours(state)) b.OnStateUpdate(this, Info, 0);
                foreach (var e in state.events.Where(e => e.time > before && e.time <= stateTime).ToArray())
                    Engine.SendMessage(gameObject, e.function);
            }
            // OnAnimatorIK is sent on every Tick here; Unity sends it only for layers with IK Pass
            // turned on.
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().Where(b => b.started).ToArray())
                if (gameObject.activeInHierarchy) Engine.Call(b, "OnAnimatorIK", 0);
        }
    }
}

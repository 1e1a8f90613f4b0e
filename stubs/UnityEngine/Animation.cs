// Stand-in for Unity's Animator and StateMachineBehaviour, written from the callers in src/ and
// not from Unity's source. The animator keeps its parameters by hash and runs no state machine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        public int fullPathHash => 0;
        public int shortNameHash => 0;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();

        public AnimatorUpdateMode updateMode;

        /// <summary>
        /// Stand-in only: the time that Update has advanced this animator by.
        /// </summary>
        public float UpdatedTime { get; private set; }

        /// <summary>
        /// FNV-1a hash of the name.
        /// </summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void Update(float deltaTime) => UpdatedTime += deltaTime;

        private T Get<T>(int id) => _parameters.TryGetValue(id, out object value) ? (T)value : default;

        public void SetBool(int id, bool value) => _parameters[id] = value;
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public int GetInteger(int id) => Get<int>(id);
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}

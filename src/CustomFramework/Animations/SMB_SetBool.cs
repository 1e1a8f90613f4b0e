/*
 * Sets an Animator bool parameter to a fixed value when the attached state is entered or exited,
 * whichever _when selects.
 */
using UnityEngine;

namespace CustomFramework.Animations
{
    public class SMB_SetBool : StateMachineBehaviour
    {
        [SerializeField] private AnimBool _boolVar;
        /// <summary>
        /// Only the callback that matches this setting writes the value; the other callback does
        /// nothing.
        /// </summary>
        [SerializeField] private When _when = When.Enter;
        [SerializeField] private bool _value;

        public enum When
        {
            Enter, Exit
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_when == When.Enter)
                _boolVar.SetValue(_value, animator);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_when == When.Exit)
                _boolVar.SetValue(_value, animator);
        }
    }
}

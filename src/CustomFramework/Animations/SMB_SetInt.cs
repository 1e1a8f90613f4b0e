/*
 * Writes a fixed integer to an Animator int parameter each time the attached state is entered.
 */
using UnityEngine;

namespace CustomFramework.Animations
{
    public class SMB_SetInt : StateMachineBehaviour
    {
        [SerializeField] private AnimInt _animInt;
        [SerializeField] private int _value;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _animInt.SetValue(_value, animator);
        }
    }
}

/*
 * Reads and writes an integer Animator parameter through the hash cached by the base class.
 */
using UnityEngine;

namespace CustomFramework.Animations
{
    [CreateAssetMenu(menuName = CREATE_ASSET_MENU_BASE_STRING + "Int")]
    public class AnimInt : AAnimVar<int>
    {
        public override void SetValue(int value, Animator animator)
        {
            animator.SetInteger(_hash, value);
        }

        public override int GetValue(Animator animator)
        {
            return animator.GetInteger(_hash);
        }

    }
}

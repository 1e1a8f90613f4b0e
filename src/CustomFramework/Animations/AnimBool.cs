/*
 * Reads and writes a bool Animator parameter through the hash cached by the base class.
 */
using UnityEngine;

namespace CustomFramework.Animations
{
    [CreateAssetMenu(menuName = CREATE_ASSET_MENU_BASE_STRING + "Bool")]
    public class AnimBool : AAnimVar<bool>
    {
        public override void SetValue(bool value, Animator animator)
        {
            animator.SetBool(_hash, value);
        }

        public override bool GetValue(Animator animator)
        {
            return animator.GetBool(_hash);
        }
    }
}

/*
 * Reads and writes a float Animator parameter by cached hash, and can store the reciprocal
 * instead.
 */
using UnityEngine;

namespace CustomFramework.Animations
{
    [CreateAssetMenu(menuName = CREATE_ASSET_MENU_BASE_STRING + "Float")]
    public class AnimFloat : AAnimVar<float>
    {
        [SerializeField] private bool _invertValue = false;

        public override void SetValue(float value, Animator animator)
        {
            // When inverted, setting 4 stores 0.25 and reading 0.25 returns 4; a value of 0
            // becomes infinity.
            if (_invertValue)
                value = 1f / value;

            animator.SetFloat(_hash, value);
        }

        public override float GetValue(Animator animator)
        {
            float val = animator.GetFloat(_hash);

            if (_invertValue)
                val = 1f / val;

            return val;
        }
    }
}

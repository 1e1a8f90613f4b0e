/*
 * Asset holding one AnimationCurve that callers evaluate through it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Misc/AnimationCurveReference")]
public class AnimationCurveReference : ScriptableObject
{
    [SerializeField] private AnimationCurve _animationCurve;

    public float Evaluate(float t)
    {
        return _animationCurve.Evaluate(t);
    }
}

/*
 * Serializable pair of integer bounds that can give a random value, an interpolated value or the
 * inverse position of a value between them.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public struct IntRange {
    [SerializeField, HorizontalGroup("num")] private int _min;
    [SerializeField, HorizontalGroup("num")] private int _max;

    

    public int Min => _min;
    public void SetMin(int min) => _min = min;

    public int Max => _max;
    public void SetMax(int max) => _max = max;


    public IntRange(int min, int max) {
        _min = min;
        _max = max;
    }

    public int GetRandVal() {
        return GetInterpolated(UnityEngine.Random.value);
    }

    public int GetInterpolated(float t) {
        // The cast truncates toward zero: min 2, max 5 and t 0.5 give 3.5 and return 3.
        return (int)((1-t) * _min + t * _max);
    }

    public float InverseInterpolation(int value) {
        // Mathf.InverseLerp clamps, so values outside the bounds map to 0 or 1.
        return Mathf.InverseLerp(_min, _max, value);
    }
}

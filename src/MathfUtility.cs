/*
 * Small float helpers for curves, stepping and wrapping, plus an edit distance between strings.
 */
using UnityEngine;

public static class MathfUtility
{
    /// <summary>
    /// Quadratic Bezier by repeated interpolation: a=0, b=10, c=0, t=0.5 gives 5 and 5, then 5.
    /// Mathf.Lerp clamps t to 0..1.
    /// </summary>
    public static float BezierSimple(float a, float b, float c, float t)
    {
        float one = Mathf.Lerp(a, b, t);
        float two = Mathf.Lerp(b, c, t);
        return Mathf.Lerp(one, two, t);
    }

    public static float Discretize(float value, float range)
    {
        // Snaps to multiples of 1/range: 0.37 with range 4 gives 1.48, rounded to 1, and returns
        // 0.25.
        return Mathf.RoundToInt(value * range) / range;
    }

    public static float FloatMod(float a, float b)
    {
        // The result takes the sign of b, unlike %: FloatMod(-1, 3) is -1 - 3 * floor(-0.33) = 2.
        return a - b * Mathf.Floor(a / b);
    }
    
    public static int ComputeLevenshteinDistance (string s, string t)
    {
        if (string.IsNullOrEmpty (s))
        {
            if (string.IsNullOrEmpty (t))
                return  0;
            return t.Length;
        }

        if (string.IsNullOrEmpty (t))
        {
            return s.Length;
        }

        int n = s.Length;
        int m = t.Length;
        int[,] d = new int[n + 1, m + 1];

        // initialize the top and left of the table to 0, 1, 2, ...
        for (int i = 0; i <= n; d[i, 0] = i++);
        for (int j = 1; j <= m; d[0, j] = j++);

        for (int i = 1; i <= n; i++)
        {
            for (int j = 1; j <= m; j++)
            {
                // d[i, j] is the distance between the first i characters of s and the first j of
                // t, reached by deletion, insertion or substitution.
                int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                int min1 = d[i - 1, j    ] + 1;
                int min2 = d[i    , j - 1] + 1;
                int min3 = d[i - 1, j - 1] + cost;
                d[i, j] = Mathf.Min(Mathf.Min(min1, min2), min3);
            }
        }

        return d[n, m];
    }
}

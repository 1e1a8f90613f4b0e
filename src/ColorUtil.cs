/*
 * Colour helpers: a hue/saturation/value adjustment matrix for shaders, an alpha override, and a
 * squared distance between colours.
 */
using UnityEngine;

public static class ColorUtil
{
    /// <summary>
    /// Returns a transform matrix for given Hue - Saturation - Value transform.
    /// To make this transform, you can use the HSVToMatrix shader node
    /// </summary>
    /// <param name="h"></param>
    /// <param name="s"></param>
    /// <param name="v"></param>
    /// <returns></returns>
    public static Matrix4x4 HSVTransform(float h, float s, float v)
    {
        // h rotates hue in degrees, and s and v scale saturation and value. With h=0, s=1 and v=1,
        // vsu is 1 and vsw is 0, so each vector reduces to about one unit axis and the matrix is
        // close to the identity.
        float theta = Mathf.Deg2Rad * h;
        float vsu = v * s * Mathf.Cos(theta);
        float vsw = v * s * Mathf.Sin(theta);

        Vector4 mr = new Vector4(
            0.299f * v + 0.701f * vsu + 0.168f * vsw,
            0.587f * v - 0.587f * vsu + 0.330f * vsw,
            0.114f * v - 0.114f * vsu - 0.497f * vsw,
            0.0f);
        Vector4 mg = new Vector4(
            0.299f * v - 0.299f * vsu - 0.328f * vsw,
            0.587f * v + 0.413f * vsu + 0.035f * vsw,
            0.114f * v - 0.114f * vsu + 0.292f * vsw,
            0.0f);
        Vector4 mb = new Vector4(
            0.299f * v - 0.300f * vsu + 1.25f * vsw,
            0.587f * v - 0.588f * vsu - 1.05f * vsw,
            0.114f * v + 0.886f * vsu - 0.203f * vsw,
            0.0f);
        Vector4 mi = new Vector4(0, 0, 0, 1.0f);

        // Unity's Matrix4x4 constructor takes its four vectors as columns.
        return new Matrix4x4(mr, mg, mb, mi);
    }
    
    /// <summary>
    /// Returns a copy with only the alpha replaced; for example, red with 0.5 gives
    /// half-transparent red.
    /// </summary>
    public static Color Alpharized(this Color col, float alpha)
    {
        return new Color(col.r, col.g, col.b, alpha);
    }

    /// <summary>
    /// Squared distance with no square root, fine for comparing closeness. Example: black and
    /// white, both opaque, give 3 whether or not alpha is included.
    /// </summary>
    public static float DistanceSquared(Color c0, Color c1, bool alpha)
    {
        float rr = c0.r - c1.r;
        float gg = c0.g - c1.g;
        float bb = c0.b - c1.b;
        float aa = (c0.a - c1.a);

        float squaredSum = rr*rr + gg*gg + bb*bb;
        
        if (alpha)
        {
            squaredSum += aa*aa;
        }
        
        return squaredSum;
    }
}

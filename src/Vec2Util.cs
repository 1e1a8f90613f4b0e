using UnityEngine;

public static class Vec2Util
{
    /// <summary>
    /// Angle of a direction in degrees, counter-clockwise from +x: (0, 1) gives 90, (-1, 0) gives
    /// 180.
    /// </summary>
    public static float DirToDegree(Vector2 dir)
    {
        return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
    }
}

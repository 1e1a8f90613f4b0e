using UnityEngine;

public static class TransformExtensions2D
{
    /// <summary>
    /// returns the position of the transform but without z axis
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static Vector2 GetPos2(this Transform t)
    {
        // The implicit Vector3 to Vector2 conversion drops z.
        return t.position;
    }
    
    /// <summary>
    /// returns the local position of the transform but without z axis
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public static Vector2 GetLocalPos2(this Transform t)
    {
        return t.localPosition;
    }
    
    /// <summary>
    /// sets the position of the transform without z axis
    /// </summary>
    /// <param name="pos"></param>
    public static void SetPos2(this Transform t, Vector2 pos)
    {
        // z is set to 0, not kept. An object at z -5 moves to z 0.
        t.position = new Vector3(pos.x, pos.y, 0);
    }
    
    /// <summary>
    /// sets the local position of the transform without z axis
    /// </summary>
    /// <param name="pos"></param>
    public static void SetLocalPos2(this Transform t, Vector2 pos)
    {
        t.localPosition = new Vector3(pos.x, pos.y, 0);
    }

    /// <summary>
    /// moves the position of the transform by the given delta
    /// </summary>
    /// <param name="delta"></param>
    public static void MovePos2(this Transform t, Vector2 delta)
    {
        // Keeps the current z, unlike SetPos2.
        t.position += new Vector3(delta.x, delta.y, 0);
    }
    
    /// <summary>
    /// moves the local position of the transform by the given delta
    /// </summary>
    /// <param name="delta"></param>
    public static void MoveLocalPos2(this Transform t, Vector2 delta)
    {
        t.localPosition += new Vector3(delta.x, delta.y, 0);
    }
    
    /// <summary>
    /// sets local rotation to given angle in degree
    /// </summary>
    /// <param name="degree"></param>
    public static void SetLocalRotation2D(this Transform t, float degree)
    {
        // Any x or y rotation is reset to 0.
        t.localRotation = Quaternion.Euler(0, 0, degree);
    }
    
    /// <summary>
    /// sets local rotation to face given direction
    /// </summary>
    /// <param name="dir"></param>
    public static void SetLocalRotation2D(this Transform t, Vector2 dir)
    {
        t.localRotation = Quaternion.Euler(0, 0, Vec2Util.DirToDegree(dir));
    }
    
    /// <summary>
    /// returns the local euler rotation of this transform on the z axis.
    /// </summary>
    /// <returns></returns>
    public static float GetLocalRotation2D(this Transform t)
    {
        // Unity reports Euler angles in 0 to 360, so setting -90 reads back as 270.
        return t.localEulerAngles.z;
    }
    
    /// <summary>
    /// sets rotation to given angle in degree
    /// </summary>
    /// <param name="degree"></param>
    public static void SetRotation2D(this Transform t, float degree)
    {
        t.rotation = Quaternion.Euler(0, 0, degree);
    }
    
    /// <summary>
    /// sets rotation to face given direction
    /// </summary>
    /// <param name="dir"></param>
    public static void SetRotation2D(this Transform t, Vector2 dir)
    {
        t.rotation = Quaternion.Euler(0, 0, Vec2Util.DirToDegree(dir));
    }

    /// <summary>
    /// returns the euler rotation of this transform on the z axis.
    /// </summary>
    /// <returns></returns>
    public static float GetRotation2D(this Transform t)
    {
        // Includes parent rotation and uses the same 0 to 360 range.
        return t.eulerAngles.z;
    }
}

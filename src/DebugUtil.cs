/*
 * Draws rectangle outlines with Debug.DrawLine, which appear in the Scene view for the given
 * duration.
 */
using UnityEngine;

public static class DebugUtil
{
    public static void DrawDebugRect(Rect rect, Color color)
    {
        // The rect lasts about one frame at the target frame rate.
        DrawDebugRect(rect.min, rect.max, color, 1f / FrameFloat.TARGET_FRAME_RATE, false);
    }
    
    public static void DrawDebugRect(Rect rect, Color color, float duration)
    {
        DrawDebugRect(rect.min, rect.max, color, duration, false);
    }
    
    public static void DrawDebugRect(Rect rect, Color color, float duration, bool depthTest)
    {
        DrawDebugRect(rect.min, rect.max, color, duration, depthTest);
    }
    
    /// <summary>
    /// Only x and y are used, so the outline lies in the z=0 plane. The corners go min,
    /// bottom-right, max, top-left and back to min.
    /// </summary>
    public static void DrawDebugRect(Vector2 min, Vector3 max, Color color, float duration, bool depthTest)
    {
        Vector3 c0 = new Vector3(min.x, min.y);
        Vector3 c1 = new Vector3(max.x, min.y);
        Vector3 c2 = new Vector3(max.x, max.y);
        Vector3 c3 = new Vector3(min.x, max.y);
        
        Debug.DrawLine(c0, c1, color, duration, depthTest);
        Debug.DrawLine(c1, c2, color, duration, depthTest);
        Debug.DrawLine(c2, c3, color, duration, depthTest);
        Debug.DrawLine(c3, c0, color, duration, depthTest);
    }
}

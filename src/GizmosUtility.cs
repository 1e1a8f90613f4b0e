using System.Collections.Generic;
using UnityEngine;

public static class GizmosUtility
{
    private static Stack<Color> _gizmoColorStack = new Stack<Color>();
    
    public static void LabeledCircle(Vector2 pos, float radius, string title, Color color)
    {
        PushColor(color);
        Gizmos.DrawWireSphere(pos, radius);
#if UNITY_EDITOR
        GUIStyle style = new GUIStyle();
        style.normal.textColor = color;
        UnityEditor.Handles.Label(pos, title, style);
#endif
        PopColor();
    }

    /// <summary>
    /// Saves the current Gizmos.color so that PopColor restores it. Popping an empty stack leaves
    /// the color unchanged.
    /// </summary>
    public static void PushColor(Color color)
    {
        _gizmoColorStack.Push(Gizmos.color);
        Gizmos.color = color;
    }

    public static void PopColor()
    {
        if(_gizmoColorStack.Count > 0)
            Gizmos.color = _gizmoColorStack.Pop();
    }
}

/*
 * Reports whether the player is running, as Application.isPlaying does.
 */
using UnityEngine;

public static class ScriptableObjectUtility {
    public static bool IsGameModeOnEnable() {
        if (Application.isPlaying)
            return true;
        return false;
    }
}

/*
 * Stores a duration in seconds and converts to and from a frame count at a fixed 60 frames per
 * second, whatever the actual frame rate is.
 */
using System;
using UnityEngine;

[Serializable]
public struct FrameFloat {
    public const float TARGET_FRAME_RATE = 60f;

    [SerializeField] private float _seconds;

    public float Seconds => _seconds;

    public FrameFloat(float seconds) {
        _seconds = seconds;
    }

    public void SetSeconds(float time) {
        _seconds = time;
    }

    public float GetFrameValue() {
        return _seconds * TARGET_FRAME_RATE;
    }

    /// <summary>
    /// Example: 90 frames become 1.5 seconds, and 0.5 seconds read back as 30 frames.
    /// </summary>
    public void SetFrameValue(float frameValue) {
        _seconds = frameValue / TARGET_FRAME_RATE;
    }

    public static FrameFloat FromSeconds(float s) {
        FrameFloat frameFloat = new FrameFloat();
        frameFloat.SetSeconds(s);
        return frameFloat;
    }
    
    public static FrameFloat FromFrames(float frames) {
        FrameFloat frameFloat = new FrameFloat();
        frameFloat.SetFrameValue(frames);
        return frameFloat;
    }
}

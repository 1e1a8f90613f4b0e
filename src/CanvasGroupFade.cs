/*
 * Drives a CanvasGroup's alpha over time by feeding a normalized progress t through an animation
 * curve. Awake or OnEnable starts a run depending on the start flags, and both can draw a random
 * duration between the min and max. Update then advances unscaled time each frame and raises the
 * update event. When t reaches 1 it stops, raises the completion event and can destroy a target
 * object. The public setters pause, restart, reverse or retime a fade by changing the running
 * flag, elapsed time, reverse flag and duration that Update reads.
 */
using Sirenix.OdinInspector;
using UnityEngine;


public class CanvasGroupFade : MonoBehaviour {
    [SerializeField] [Required] private CanvasGroup _group;
    [SerializeField] [Required] private AnimationCurve _alphaCurve;

    [SerializeField] private float _time = 2f;
    [SerializeField]
    [ShowIf(nameof(_isRndTime),true)] private float _minTime = 2f;
    [SerializeField]
    [ShowIf(nameof(_isRndTime),true)] private float _maxTime = 4f;
    
    [SerializeField] private bool _isRndTime;
    [SerializeField] private bool _onAwake = true;
    [SerializeField] private bool _onEnable;
    
    [SerializeField] private bool _isLooped;

    /// <summary>
    /// Seconds elapsed in the current run. Only the OnEnable start path and ResetFade set it back
    /// to zero, so a run started from Awake begins from its initial zero.
    /// </summary>
    private float _curTime;
    
    private bool _isRunning;
    /// <summary>
    /// When set, SetGroupAlpha mirrors t, so the curve is read from its end back to its start.
    /// </summary>
    private bool _runInReverse;


    [SerializeField]         private bool       _destroyOnEnd;
    /// <summary>
    /// Awake fills this with the component's own GameObject if it is empty while _destroyOnEnd is
    /// already set at that time.
    /// </summary>
    [SerializeField]         [ShowIf(nameof(_destroyOnEnd), true)] private GameObject _objToDestroy;

    /// <summary>
    /// Is invoked on Update, after T was updated and before DestroyOnEnd and Is Completed.
    /// </summary>
    public GenericEvent<FadingArgs> FadingUpdateEvent    = new GenericEvent<FadingArgs>();
    /// <summary>
    /// Gets invoked when fading is completed. Only invoked once.
    /// </summary>
    public GenericEvent<FadingArgs> FadingCompletedEvent = new GenericEvent<FadingArgs>();

    public bool IsRunning => _isRunning;

    public struct FadingArgs {
        public CanvasGroupFade GroupFade;
        public float           T;

        public FadingArgs(CanvasGroupFade fade, float t) {
            GroupFade = fade;
            T         = t;
        }
    }


    /// <summary>
    /// Returns the assigned value so the call can be used inline. Turning the flag on after Awake
    /// leaves _objToDestroy as it is.
    /// </summary>
    public bool DestroyOnEnd(bool value) {
        return _destroyOnEnd = value;
    }

    /// <summary>
    /// Editor defaults: takes the CanvasGroup on the same object and a linear curve, so alpha
    /// equals t until the curve is edited.
    /// </summary>
    private void Reset() {
        _group      = GetComponent<CanvasGroup>();
        _alphaCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    }

    private void Awake() {
        if (_destroyOnEnd && _objToDestroy == null) {
            _objToDestroy = gameObject;
        }

        if (_onAwake) {
            _isRunning = true;
        }

        if (_isRndTime) {
            _time = UnityEngine.Random.Range(_minTime, _maxTime);
        }
    }

    private void OnEnable() {
        if (_onEnable) {
            _isRunning = true;
            _curTime = 0f;
        }

        if (_isRndTime) {
            _time = UnityEngine.Random.Range(_minTime, _maxTime);
        }
    }

    private void Update() {
        if (_isRunning) {
            // Unscaled time keeps the fade moving while Time.timeScale is 0. Example: _time 2 and
            // 0.5 s elapsed give t = 0.25, so a linear curve sets alpha 0.25, or 0.75 when
            // reversed.
            _curTime += Time.unscaledDeltaTime;
            float t = _curTime / _time;
            
            // In looped mode t keeps growing past 1 and no events are raised; the curve's wrap
            // modes decide the alpha beyond its last key.
            if (!_isLooped) {
                t = Mathf.Clamp01(t);
            
                FadingUpdateEvent.InvokeEvent(new FadingArgs(this, t));
            
                if (t >= 1) {
                    _isRunning = false;
                    OnFadingCompletedEvent(new FadingArgs(this, t));

                    if (_destroyOnEnd) {
                        Destroy(_objToDestroy);
                        // Returning here skips SetGroupAlpha, so the destroyed object never gets
                        // its final alpha written.
                        return;
                    }
                }
            }

            SetGroupAlpha(t);
        }
    }

    /// <summary>
    /// ResetFade first writes the curve value for t = 0, then this stops the fade and writes the
    /// value at t = 1, or at 0 if reversed.
    /// </summary>
    public void FadeInstantOut() {
        ResetFade();
        SetIsRunning(false);
        SetGroupAlpha(1f);
    }

    public void SetIsRunning(bool running) {
        _isRunning = running;
    }

    public void SetReverse(bool isReverse) {
        _runInReverse = isReverse;
    }

    public void ResetFade() {
        _curTime = 0f;
        // With _curTime at zero this yields t = 0. The running flag is left as it is, so a running
        // fade restarts from the beginning.
        float t = _curTime / _time;
        t = Mathf.Clamp01(t);
        SetGroupAlpha(t);
    }

    private void SetGroupAlpha(float t) {
        if (_runInReverse)
            t = 1f - t;
        _group.alpha = _alphaCurve.Evaluate(t);
    }

    public void SetTime(float time) {
        _time = time;
    }

    /// <summary>
    /// Virtual so subclasses can add behaviour on completion; the base only raises
    /// FadingCompletedEvent.
    /// </summary>
    protected virtual void OnFadingCompletedEvent(FadingArgs args) {
        FadingCompletedEvent?.InvokeEvent(args);
    }
}

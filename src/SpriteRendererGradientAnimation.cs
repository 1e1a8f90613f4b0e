/*
 * Animates the colors of a list of SpriteRenderers along a gradient over _duration seconds, either
 * tinting each renderer's own color or replacing it. Play snapshots each renderer's current color
 * into an Element and applies the gradient's start color. Update advances scaled time and applies
 * the gradient. At the end of each cycle it either finishes, flips direction or wraps around.
 * Finish acts on _endTarget according to the end mode.
 */
using System.Collections.Generic;
using UnityEngine;


public class SpriteRendererGradientAnimation : MonoBehaviour {
    public enum EMode {
        Once,
        PingPong,
        Repeat
    }

    public enum EEndMode {
        Nothing,
        Stop,
        Deactivate,
        Destroy
    }

    /// <summary>
    /// Remembers the color a renderer had when Play ran, so gradient colors can multiply it and
    /// ResetColor can restore it.
    /// </summary>
    private class Element {
        public SpriteRenderer SpriteRenderer;
        public Color DefaultColor;

        public Element(SpriteRenderer spriteRenderer) {
            SpriteRenderer = spriteRenderer;
            DefaultColor   = spriteRenderer.color;
        }
        
        public void SetColor(Color color, bool overrideColor) {
            Color resultColor = color;
            if (!overrideColor) {
                // Component-wise multiply: gradient (1, 0.5, 0.5, 1) on a default of (0.5, 0.5,
                // 0.5, 1) gives (0.5, 0.25, 0.25, 1).
                resultColor *= DefaultColor;   
            }
            
            SpriteRenderer.color = resultColor;
        }

        public void ResetColor() {
            SpriteRenderer.color = DefaultColor;
        }
    }
    
    [SerializeField]         private bool             _playOnEnable = true;
    [SerializeField]         private GameObject       _endTarget;
    [SerializeField]         private Gradient            _gradient;
    [SerializeField]         private float            _duration     = 1f;
    [SerializeField]         private bool             _overrideColor;
    [SerializeField]         private EMode            _mode;
    [SerializeField]         private EEndMode         _endMode = EEndMode.Destroy;
    [SerializeField] private List<SpriteRenderer> _spriteRenderers;

    private List<Element> _elements;
    private bool          _isPlaying;
    private float         _currentTime;
    private bool          _reverseT;


    public float Duration => _duration;


    private void Reset() {
        _spriteRenderers = new List<SpriteRenderer>();

        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer) {
            _spriteRenderers.Add(renderer);
        }
    }

    private void OnEnable() {
        if (_playOnEnable) {
            Play();
        }
    }

    private void Update() {
        if (_isPlaying) {
            // Scaled time, so the animation pauses while Time.timeScale is 0.
            _currentTime += Time.deltaTime;

            Color color = _gradient.Evaluate(CalculateT());
            for (int i = 0; i < _elements.Count; i++) {
                _elements[i].SetColor(color, _overrideColor);
            }
            
            // The frame that crosses the end is still drawn with t clamped to 1 before the cycle
            // changes.
            if (_currentTime >= _duration) {
                if (_mode == EMode.Once) {
                    Finish();
                    return;
                }
                if (_mode == EMode.PingPong) {
                    _reverseT = !_reverseT;
                }
                // Keeps the overshoot: duration 1 and time 1.02 continue at 0.02.
                _currentTime -= _duration;
            }
        }
    }

    /// <summary>
    /// Only replaces the list; Elements are rebuilt on the next Play.
    /// </summary>
    public void SetSpriteRenderer(ICollection<SpriteRenderer> spriteRenderers) {
        _spriteRenderers.Clear();
        foreach (var spriteRenderer in spriteRenderers) {
            _spriteRenderers.Add(spriteRenderer);
        }
    }

    public void Play() {
        // Restores the old colors first, so the new snapshot doesn't capture an already tinted
        // color.
        if (_elements != null)
            ResetSpriteRenderers();
            
        _elements = new List<Element>();
        for (var i = 0; i < _spriteRenderers.Count; i++) {
            _elements.Add(new Element(_spriteRenderers[i]));
        }
        _currentTime = 0f;
        _isPlaying   = true;

        Color color = _gradient.Evaluate(0f);
        for (int i = 0; i < _elements.Count; i++) {
            _elements[i].SetColor(color, _overrideColor);
        }
    }

    private float CalculateT() {
        // Example: time 0.5 of a 2-second duration gives 0.25, or 0.75 while reversed.
        float t = Mathf.Clamp01(_currentTime / _duration);
        if (_reverseT)
            t = 1f - t;
        return t;
    }

    /// <summary>
    /// Only Stop clears _isPlaying. With the other modes, Update keeps running at t = 1 for as long
    /// as this component stays active.
    /// </summary>
    private void Finish() {
        if (_endMode == EEndMode.Deactivate) {
            _endTarget.SetActive(false);
        }
        
        if (_endMode == EEndMode.Destroy) {
            Object.Destroy(_endTarget);
        }

        if (_endMode == EEndMode.Stop) {
            _isPlaying = false;
        }
    }

    /// <summary>
    /// Restores each snapshotted color; it is reachable from the Inspector context menu and is
    /// called by Play.
    /// </summary>
    [ContextMenu("Reset SpriteRenderers")]
    private void ResetSpriteRenderers() {
        for (var i = 0; i < _elements.Count; i++) {
            _elements[i].ResetColor();
        }
    }
}

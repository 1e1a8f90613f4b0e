/*
 * Writes an override color, an outline color and water data into the MaterialPropertyBlock of each
 * listed SpriteRenderer, so objects sharing a material can look different. Each color and water
 * setter stores its value and immediately pushes the whole set to all renderers, and OnDisable
 * pushes clear colors instead. The water data carries the world position, so Update resends it
 * when the object moves while water density is above zero. The component also runs in edit mode.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;


[ExecuteInEditMode]
public class SelteVan_SpriteRenderer : MonoBehaviour {
    [SerializeField] private Color _overrideColor     = ClearColor;
    [SerializeField] private Color _outlineColor      = ClearColor;

    [SerializeField] private float _waterDensity;
    [SerializeField] private float _waterDepth;

    [SerializeField] private List<SpriteRenderer> _spriteRenderers;
    /// <summary>
    /// Last position sent with the water data; Update compares against it so frames without
    /// movement push nothing.
    /// </summary>
    [SerializeField, HideInInspector] private Vector3 _oldPos = Vector3.zero;

    private MaterialPropertyBlock _propBlock;
    
    
    /// <summary>
    /// White with zero alpha. It serves as the "no color" value, and any color with alpha 0 is
    /// replaced by it before sending.
    /// </summary>
    private static Color ClearColor => new Color(1f, 1f, 1f, 0f);
    
    private static readonly int OVERRIDE_COLOR_ID = Shader.PropertyToID("_OverrideColor");
    private static readonly int OUTLINE_COLOR_ID     = Shader.PropertyToID("_OutlineColor");



    #region Properties

    public Color OverrideColor {
        get { return _overrideColor; }
        set { SetOverrideColor(value); }
    }
    
    public Color OutlineColor {
        get { return _outlineColor; }
        set { SetOutlineColor(value); }
    }

    #endregion



    public List<SpriteRenderer> GetSpriteRenderers() {
        return _spriteRenderers;
    }

    /// <summary>
    /// Editor default: adds the SpriteRenderer on the same object, if there is one.
    /// </summary>
    private void Reset() {
        if (_spriteRenderers == null)
            _spriteRenderers = new List<SpriteRenderer>();

        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer) {
            _spriteRenderers.Add(renderer);
        }
    }

    private void OnEnable() {
        SetPropertyBlock();
    }
    
    private void OnDisable() {
        // Only the colors are cleared; water data is still written from the current fields.
        SetPropertyBlock(ClearColor, ClearColor);
    }

    private void Update() {
        if (transform.position != _oldPos && _waterDensity > 0) {
            _oldPos = transform.position;
            SetPropertyBlock();
        }
    }

    public void ResetOverrideColor() {
        SetOverrideColor(ClearColor);
    }

    public void AddSpriteRenderer(SpriteRenderer renderer) {
        _spriteRenderers.Add(renderer);
        SetPropertyBlock();
    }

    public void RemoveSpriteRenderer(SpriteRenderer renderer) {
        // The removed renderer keeps the last values it was given.
        _spriteRenderers.Remove(renderer);
    }

    public void SetOverrideColor(Color value) {
        _overrideColor = value;
        SetPropertyBlock();
    }

    public void SetOutlineColor(Color value) {
        _outlineColor = value;
        SetPropertyBlock();
    }

    public void SetWaterParams(float waterDensity, float waterDepth) {
        _waterDensity = waterDensity;
        _waterDepth   = waterDepth;
        SetPropertyBlock();
    }

    private void SetPropertyBlock() {
        Color overrideColor = _overrideColor;
        // A fully transparent color is sent as ClearColor, so (0,0,0,0) reaches the shader as
        // (1,1,1,0).
        if (_overrideColor.a == 0)
            overrideColor = ClearColor;

        Color outlineColor = _outlineColor;
        if (outlineColor.a == 0)
            outlineColor = ClearColor;

        SetPropertyBlock(overrideColor, outlineColor);
    }

    private void SetPropertyBlock(Color overrideColor, Color outlineColor) {
        if (_spriteRenderers == null)
            return;

        for (int i = 0; i < _spriteRenderers.Count; i++) {
            var sr = _spriteRenderers[i];

            // One block is reused for all renderers. GetPropertyBlock refills it from each
            // renderer first, so properties set elsewhere on that renderer are kept.
            if (_propBlock == null) {
                _propBlock = new MaterialPropertyBlock();
            }

            sr.GetPropertyBlock(_propBlock);

            if (_waterDensity > 0) {
                Vector3 pos = transform.position;
                // Packed as (x, y, depth, density); a density of 0 or below sends all zeros
                // instead.
                _propBlock.SetVector("_WaterPosData", new Vector4(pos.x, pos.y, _waterDepth, _waterDensity));   
            }
            else {
                _propBlock.SetVector("_WaterPosData", Vector4.zero);
            }

            _propBlock.SetColor(OVERRIDE_COLOR_ID, overrideColor);
            _propBlock.SetColor(OUTLINE_COLOR_ID, outlineColor);

            sr.SetPropertyBlock(_propBlock);
        }
    }
}

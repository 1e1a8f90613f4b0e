/*
 * Image effect that, before each application, writes time-varying ghosting and wobble parameters
 * plus the effect strength to the effect's material, and switches itself off while the strength is
 * zero.
 */
using UnityEngine;
using CustomFramework.Rendering.ImageEffects;


public class ImageEffect_Dizziness : AImageEffect {
    [SerializeField, Range(0,1)] private float _effectPercent;

    [SerializeField] private float _ghostingSpeed = 1f;
    [SerializeField] private float _perlinX       = .1f;
    [SerializeField] private float _perlinSpeed   = 1f;
    [SerializeField] private float _offsetScale   = .0175f;


    /// <summary>
    /// Clamps to [0,1]; at 0 the component disables itself.
    /// </summary>
    public void SetEffectPercent(float p) {
        _effectPercent = Mathf.Clamp01(p);
        enabled = _effectPercent > 0;
    }

    
    private void OnValidate() { // dont do in editor
        if (Application.isPlaying) {
            enabled = _effectPercent > 0;
        }
    }

    protected override bool BeforeApplyImageEffect(ImageEffectCameraHandler targetCam, Material usedMaterial, RenderTexture src, RenderTexture dest) {
        float t            = Time.time * _ghostingSpeed;
        // Unit vector rotating at _ghostingSpeed radians per second of game time.
        Vector2 ghostDir   = new Vector2(Mathf.Sin(t), Mathf.Cos(t));
        _usedMaterial.SetVector("_GhostDir", ghostDir);

        float perlinValue  = Mathf.PerlinNoise(_perlinX, Time.time * _perlinSpeed);
        _usedMaterial.SetFloat("_PerlinValue", perlinValue);
        // The offset shrinks as the noise rises: noise 0.6 with the default scale gives 0.4 *
        // 0.0175 = 0.007.
        _usedMaterial.SetFloat("_Offset", (1f - perlinValue) * _offsetScale);
		_usedMaterial.SetFloat("_EffectPercent", _effectPercent);

        return true;
    }
}

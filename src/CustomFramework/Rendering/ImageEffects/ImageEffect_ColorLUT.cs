/*
 * Passes a 3D lookup texture and a blend percent to the material as _ColorLut and _LutPercent.
 * Both are rewritten whenever the material is assigned, since a fresh clone starts from the
 * prefab's values. They are also pushed whenever they change while a material exists. With no LUT
 * the frame is copied unchanged. A percent of exactly zero disables the component, so the handler
 * skips it.
 */
using UnityEngine;

namespace CustomFramework.Rendering.ImageEffects
{
    [ExecuteInEditMode]
    public class ImageEffect_ColorLUT : AImageEffect
    {
        [Header("ImageEffect_ColorLUT")]
        [SerializeField] private float _percent;
        [SerializeField] private Texture3D _lutTexture3D;

        /// <summary>
        /// Runs on inspector edits, so changing the percent there also toggles enabled.
        /// </summary>
        private void OnValidate()
        {
            SetPercent(_percent);
        }

        protected override void AssignMaterial()
        {
            base.AssignMaterial();
            SetTexture(_lutTexture3D, true);
            if (_usedMaterial)
            {
                _usedMaterial.SetFloat("_LutPercent", _percent);
            }
        }

        protected override bool BeforeApplyImageEffect(ImageEffectCameraHandler targetCam, Material usedMaterial, RenderTexture src, RenderTexture dest)
        {
            return _lutTexture3D != null;
        }

        public void SetPercent(float percent)
        {
            _percent = percent;
            if (_usedMaterial)
            {
                _usedMaterial.SetFloat("_LutPercent", _percent);
            }
            enabled = _percent != 0;
        }

        public void SetTexture(Texture3D lutTexture)
        {
            SetTexture(lutTexture, false);
        }

        /// <summary>
        /// force rewrites the texture even when it is unchanged, which a newly assigned material
        /// needs.
        /// </summary>
        private void SetTexture(Texture3D lutTexture, bool force)
        {
            if (lutTexture != _lutTexture3D || force)
            {
                _lutTexture3D = lutTexture;
                if (_usedMaterial)
                {
                    _usedMaterial.SetTexture("_ColorLut", _lutTexture3D);
                }
            }
        }
    }
}

/*
 * Extends the world effect with rain density. After the base sets _CamToWorld, the last SetDensity
 * value, 0 until set, is written as _Density on every frame.
 */
using UnityEngine;

namespace CustomFramework.Rendering.ImageEffects
{
    public class WorldImageEffect_Rain : GenericWorldImageEffect
    {
        private float _density;

        public void SetDensity(float density)
        {
            _density = density;
        }

        protected override bool BeforeApplyImageEffect(ImageEffectCameraHandler target, Material usedMaterial, RenderTexture src, RenderTexture dest)
        {
            // A false base result, such as a missing camera, skips the density write and passes
            // the frame through unchanged.
            if (base.BeforeApplyImageEffect(target, usedMaterial, src, dest) && _usedMaterial)
            {
                _usedMaterial.SetFloat("_Density", _density);
                return true;
            }
            return false;
        }
    }
}

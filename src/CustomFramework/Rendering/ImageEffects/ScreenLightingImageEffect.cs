/*
 * Feeds the material the target textures of two helper cameras as _AddTex and _MultTex, plus an
 * _AddFactor float. The textures are cached and rebound on Awake, on material assignment, and
 * before any blit where either camera's targetTexture reference has changed. If either camera is
 * missing, the frame passes through unchanged. The shadow color is set as the multiply camera's
 * background color, not as a material property.
 */
using UnityEngine;

namespace CustomFramework.Rendering.ImageEffects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class ScreenLightingImageEffect : AImageEffect
    {
        [Header("ScreenLightingImageEffect")]
        [SerializeField] private Camera _lightAddCam;
        [SerializeField] private Camera _lightMultCam;

        private RenderTexture _lightAddTexture;
        private RenderTexture _lightMultTexture;

        [SerializeField] private float _addFactor = 1;
        [SerializeField] private Color _shadowColor = Color.white;
        /// <summary>
        /// _addFactor reaches the material only through OnValidate with this on; AssignMaterial
        /// does not write it, so a new clone keeps the prefab's value.
        /// </summary>
        [SerializeField] private bool _autoUpdate;

        /// <summary>
        /// Starts at 0, so with auto update on, the first validation pushes any nonzero _addFactor,
        /// e.g. the default 1.
        /// </summary>
        private float _oldAddFactor;

        public Camera GetLightAddCam()
        {
            return _lightAddCam;
        }

        public Camera GetLightMultCam()
        {
            return _lightMultCam;
        }

        private void OnValidate()
        {
            if (_autoUpdate)
            {
                SetShadowColor(_shadowColor);
                if (_oldAddFactor != _addFactor)
                {
                    SetAddFactor(_addFactor);
                }
            }
        }

        void Awake()
        {
            if (_lightMultCam != null && _lightAddCam != null)
            {
                SetRenderTexture();
            }
        }

        protected override void AssignMaterial()
        {
            base.AssignMaterial();
            if (_lightMultCam != null && _lightAddCam != null)
            {
                SetRenderTexture();
            }
        }

        private void SetAddFactor(float factor)
        {
            _oldAddFactor = factor;
            _addFactor = factor;
            if (_usedMaterial)
            {
                _usedMaterial.SetFloat("_AddFactor", _addFactor);
            }
        }

        public void SetShadowColor(Color color)
        {
            _shadowColor = color;
            if (_lightMultCam != null)
            {
                _lightMultCam.backgroundColor = color;
            }
        }

        public Color GetShadowColor()
        {
            return _shadowColor;
        }

        private void SetRenderTexture()
        {
            _lightAddTexture = _lightAddCam.targetTexture;
            _lightMultTexture = _lightMultCam.targetTexture;
            if (_usedMaterial)
            {
                _usedMaterial.SetTexture("_AddTex",_lightAddTexture);
                _usedMaterial.SetTexture("_MultTex", _lightMultTexture);
            }
        }

        protected override bool BeforeApplyImageEffect(ImageEffectCameraHandler targetCam, Material usedMaterial, RenderTexture src, RenderTexture dest)
        {
            if (_lightMultCam == null || _lightAddCam == null)
            {
                return false;
            }
            // Reference comparison detects a replaced target texture and rebinds it before this
            // blit.
            if (_lightMultTexture != _lightMultCam.targetTexture || _lightAddTexture != _lightAddCam.targetTexture)
            {
                SetRenderTexture();
            }
            return true;
        }
    }
}

/*
 * Base for full-screen effects that an ImageEffectCameraHandler runs in EffectOrder. Each effect
 * works through its own material. That is either a clone of the assigned prefab, destroyed on
 * replacement or teardown, or the prefab itself when instantiation is off. ApplyImageEffect
 * creates the material on first use. It lets a subclass prepare or veto the blit through
 * BeforeApplyImageEffect. Otherwise it copies src unchanged, so the chain always gets an output.
 */
using UnityEngine;

namespace CustomFramework.Rendering.ImageEffects
{
    public abstract class AImageEffect : MonoBehaviour
    {
        [Header("AImageEffect")]
        [SerializeField] protected Material _materialPrefab;
        /// <summary>
        /// When false, the prefab material is used directly, so properties that subclasses set
        /// change the shared asset for every user of it.
        /// </summary>
        [SerializeField] private bool _instantiateMaterial = true;

        public Material UsedMaterial { get { return _usedMaterial; } }

        protected Material _usedMaterial;
        [SerializeField]
        private int _effectOrder;
        public int EffectOrder { get { return _effectOrder; } }

        protected virtual void Start()
        {

        }

        protected virtual bool BeforeApplyImageEffect(ImageEffectCameraHandler targetCam, Material usedMaterial, RenderTexture src, RenderTexture dest)
        {
            return true;
        }

        public void SetMaterial(Material materialPrefab)
        {
            _materialPrefab = materialPrefab;
            AssignMaterial();
        }

        protected virtual void AssignMaterial()
        {
            // With no prefab, _usedMaterial keeps whatever it held before.
            if (_materialPrefab)
            {
                if (_instantiateMaterial)
                {
                    DestroyUsedMaterial();
                    _usedMaterial = Instantiate(_materialPrefab);
                }
                else
                {
                    _usedMaterial = _materialPrefab;
                }
            }
        }

        protected virtual void OnDestroy()
        {
            DestroyUsedMaterial();
        }

        /// <summary>
        /// Destroys an instantiated material; Destroy is refused in edit mode, where some effects
        /// also run.
        /// </summary>
        private void DestroyUsedMaterial()
        {
            // The identity check keeps a shared, non-instantiated prefab from being destroyed.
            if (_usedMaterial && _usedMaterial != _materialPrefab)
            {
                if (Application.isPlaying) Destroy(_usedMaterial);
                else DestroyImmediate(_usedMaterial);
            }
        }

        public void ApplyImageEffect(ImageEffectCameraHandler targetCam, RenderTexture src, RenderTexture dest)
        {
            // Unity's == also reports a destroyed material as null, so it is recreated here.
            if (_usedMaterial == null)
            {
                AssignMaterial();
            }
            if (_usedMaterial && BeforeApplyImageEffect(targetCam, _usedMaterial, src, dest))
            {
                Graphics.Blit(src, dest, _usedMaterial);
            }
            else
            {
                Graphics.Blit(src, dest);
            }
        }
    }
}

/*
 * Runs a camera's image effects as a chain on every rendered frame, in ascending EffectOrder.
 * OnRenderImage alternates between the camera's source and one helper texture sized like it. Each
 * active effect writes into the buffer the previous one read from, and the last output is copied
 * to the destination. A one-shot callback registered through RequestWorldTexture receives a
 * CPU-readable copy of that final image on the next frame. Destroyed or empty entries are skipped
 * and pruned after the frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CustomFramework.Rendering.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class ImageEffectCameraHandler : MonoBehaviour
    {
        [SerializeField] private Camera _camera;
        /// <summary>
        /// Sorted only in Start and AddImageEffect; changing an effect's EffectOrder later does not
        /// reorder the list.
        /// </summary>
        [SerializeField] private List<AImageEffect> _imageEffects;
        private RenderTexture _helperTexture;

        /// <summary>
        /// Holds a single pending request; a second request before the next frame replaces the
        /// first, which is then never called.
        /// </summary>
        private Action<Texture2D> _previewTextureRequest;

        public Camera GetCamera()
        {
            return _camera;
        }

        void Start()
        {
            Sort();
        }

        private void OnDestroy()
        {
            DestroyRenderTexture();
        }

        protected void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            // Only the size is compared. The helper is built on the first frame and rebuilt on
            // resize, using src's descriptor.
            if (_helperTexture == null ||
                _helperTexture.width != src.width ||
                _helperTexture.height != src.height)
            {
                SetupHelperTexture(src);
            }
            RenderTexture tmpSrc = src;
            RenderTexture tmpDest = _helperTexture;
            bool foundNulls = false;
            for (int i = 0; i < _imageEffects.Count; i++)
            {
                // Unity's overloaded == also treats destroyed effects as null.
                if (_imageEffects[i] == null)
                {
                    foundNulls = true;
                }
                else if (_imageEffects[i].isActiveAndEnabled)
                {
                    _imageEffects[i].ApplyImageEffect(this, tmpSrc, tmpDest);
                    // After the swap the camera's own src becomes the next target. For example,
                    // three active effects go src to helper, helper to src, then src to helper,
                    // leaving the final image in the helper.
                    Swap(ref tmpSrc, ref tmpDest);
                }
            }

            // tmpSrc holds the last effect's output, or src itself when no effect ran.
            CheckPreviewTextureRequests(tmpSrc);
            Graphics.Blit(tmpSrc, dest);

            if (foundNulls)
            {
                // Pruning after the loop keeps indices valid while iterating.
                _imageEffects.RemoveAll(x => x == null);
                Debug.LogWarning("ImageEffectCameraHandler had null effects. Removed them.", gameObject);
            }
        }

        private void CheckPreviewTextureRequests(RenderTexture tmpSrc)
        {
            if (_previewTextureRequest != null)
            {
                Texture2D previewTex = CreatePreviewTexture(tmpSrc);
                _previewTextureRequest(previewTex);
                _previewTextureRequest = null;
            }
        }

        public void RequestWorldTexture(Action<Texture2D> callback)
        {
            _previewTextureRequest = callback;
        }

        private Texture2D CreatePreviewTexture(RenderTexture rTex)
        {
            // Each request allocates a new Texture2D that is handed to the callback; nothing here
            // destroys it.
            Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.RGBA32, false);
            RenderTexture oldRT = RenderTexture.active;

            // ReadPixels copies from the active render texture, so rTex is made active and the
            // previous target restored afterwards.
            RenderTexture.active = rTex;

            tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
            tex.Apply();

            RenderTexture.active = oldRT;
            return tex;
        }

        private void SetupHelperTexture(RenderTexture src)
        {
            DestroyRenderTexture();
            _helperTexture = new RenderTexture(src.descriptor);
            _helperTexture.name = "ImageEffectCameraHandlerRT";
        }

        public void AddImageEffect(AImageEffect imageEffect)
        {
            _imageEffects.Add(imageEffect);
            Sort();
        }

        public void RemoveImageEffect(AImageEffect imageEffect)
        {
            _imageEffects.Remove(imageEffect);
        }

        /// <summary>
        /// List.Sort is not stable, so effects with equal EffectOrder may run in either relative
        /// order.
        /// </summary>
        private void Sort()
        {
            // Empty slots go last; OnRenderImage removes them.
            _imageEffects.Sort((x, y) => x == null || y == null ? (x == null).CompareTo(y == null) : x.EffectOrder.CompareTo(y.EffectOrder));
        }

        private void DestroyRenderTexture()
        {
            if (_helperTexture != null)
            {
                _helperTexture.Release();
                Destroy(_helperTexture);
            }
        }

        private static void Swap(ref RenderTexture a, ref RenderTexture b)
        {
            RenderTexture temp = a;
            a = b;
            b = temp;
        }
    }
}

/*
 * Before each blit, passes the handler camera's camera-to-world matrix to the material as
 * _CamToWorld; with no camera it returns false and the frame is copied unchanged.
 */
using UnityEngine;

namespace CustomFramework.Rendering.ImageEffects
{

    public class GenericWorldImageEffect : AImageEffect
    {
        protected override bool BeforeApplyImageEffect(ImageEffectCameraHandler target, Material usedMaterial, RenderTexture src, RenderTexture dest)
        {
            Camera cam = target.GetCamera();
            if (cam)
            {
                usedMaterial.SetMatrix("_CamToWorld", cam.cameraToWorldMatrix);
                return true;
            }

            return false;
        }
    }
}

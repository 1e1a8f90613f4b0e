/*
 * Redirects the camera's output into a RenderTexture sized to the screen, in edit mode as well as
 * play mode. The texture is built on enable, released and destroyed on disable, and rebuilt in
 * LateUpdate whenever it is missing or the screen size no longer matches.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class CamToTexture : MonoBehaviour
{
    [SerializeField] private string _textureName = "RenderTex";
    [SerializeField] private Camera _cam;
    
    private RenderTexture _renderTexture;

    private void Reset()
    {
        _cam = GetComponent<Camera>();
    }

    private void OnEnable()
    {
        SetupRenderTexture();
    }

    private void OnDisable()
    {
        DeleteRenderTexture();
    }

    private void SetupRenderTexture()
    {
        if (_renderTexture) DeleteRenderTexture();
        // With no camera or a zero screen width, nothing is created, and LateUpdate tries again
        // every frame.
        if (_cam && Screen.width != 0)
        {
            _renderTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32)
            {
                name = _textureName
            };
            _cam.targetTexture = _renderTexture;
        }
    }

    private void DeleteRenderTexture()
    {
        if (_renderTexture)
        {
            // The camera is detached first so it no longer targets the texture being released.
            _cam.targetTexture = null;
            _renderTexture.Release();
            // Destroy is refused in edit mode, where this component also runs.
            if (Application.isPlaying) Destroy(_renderTexture);
            else DestroyImmediate(_renderTexture);
        }
    }

    private void LateUpdate()
    {
        if (_renderTexture == null || _renderTexture.width != Screen.width || _renderTexture.height != Screen.height)
        {
            SetupRenderTexture();
        }
    }
}

/*
 * Copies another camera's orthographic size onto this camera every LateUpdate, in edit mode too.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class KeepCamSize : MonoBehaviour
{
    [SerializeField] private Camera myCam;
    [SerializeField] private Camera trackedCam;

    private void Reset()
    {
        if (!myCam)
        {
            myCam = GetComponent<Camera>();
        }

        if (!trackedCam && transform.parent)
        {
            // Reset defaults the tracked camera to the nearest Camera on the parent or its
            // ancestors, starting above this object so its own camera is skipped.
            trackedCam = transform.parent.GetComponentInParent<Camera>();
        }
    }
    
    private void LateUpdate()
    {
        if (myCam.orthographicSize != trackedCam.orthographicSize)
        {
            myCam.orthographicSize = trackedCam.orthographicSize;
        }
    }
}

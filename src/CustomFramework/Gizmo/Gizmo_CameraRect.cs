/*
 * Draws a rectangle in the Scene view, centred on the object's position. It is 2 × _cameraHeight
 * tall and as wide as the current screen aspect ratio requires.
 */
namespace CustomFramework.Gizmo
{
    using UnityEngine;

    public class Gizmo_CameraRect : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private float _cameraHeight = 10;

        [SerializeField]
        private Color _cameraColor = Color.yellow;

        #endregion Variables

        private void OnDrawGizmos()
        {
            Vector2 screen = new Vector2(Screen.width, Screen.height);
            float ratio = screen.x / screen.y;
            // This is the half-width. For a 1920×1080 screen and a height of 10, ratio is about
            // 1.78 and width about 17.78, so the rectangle spans roughly 35.6 by 20.
            float width = ratio * _cameraHeight;

            Vector3 pos = transform.position;
            Vector3 topLeftPos = pos + new Vector3(-width, _cameraHeight, 0);
            Vector3 topRightPos = pos + new Vector3(width, _cameraHeight, 0);
            Vector3 bottomRightPos = pos + new Vector3(width, -_cameraHeight, 0);
            Vector3 bottomLeftPos = pos + new Vector3(-width, -_cameraHeight, 0);

            Gizmos.color = _cameraColor;
            Gizmos.DrawLine(topLeftPos, topRightPos);
            Gizmos.DrawLine(topRightPos, bottomRightPos);
            Gizmos.DrawLine(bottomRightPos, bottomLeftPos);
            Gizmos.DrawLine(bottomLeftPos, topLeftPos);
        }
    }
}

namespace CustomFramework.Gizmo
{
    using UnityEngine;

    public class Gizmo_DistanceMeasurement : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private Transform _pointA = null;

        [SerializeField]
        private Transform _pointB = null;

        [SerializeField]
        private Color _lineColor = Color.red;

        [SerializeField]
        private Color _labelColor = Color.red;

        [SerializeField]
        private int _fontSize = 12;

        [SerializeField]
        private float _speed = 6.5f;

        private GUIStyle _labelStyle;

        #endregion Variables

        private void OnDrawGizmos()
        {
            if (!_pointA || !_pointB)
            {
                return;
            }

            Vector3 labelPos = (_pointA.position + _pointB.position) * 0.5f;

            if (_labelStyle == null)
            {
                _labelStyle = new GUIStyle();
            }

            Gizmos.color = _lineColor;
            Gizmos.DrawLine(_pointA.position, _pointB.position);

#if UNITY_EDITOR
            float distance = Vector3.Distance(_pointA.position, _pointB.position);
            _labelStyle.normal.textColor = _labelColor;
            _labelStyle.fontSize = _fontSize;
            UnityEditor.Handles.Label(labelPos, distance.ToString("0.##") + " (" + (distance / _speed).ToString("0.##") + "s)", _labelStyle);
#endif
        }
    }
}

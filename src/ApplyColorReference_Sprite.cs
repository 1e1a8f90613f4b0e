/*
 * Copies one ColorReference colour onto every listed SpriteRenderer, either in Awake when
 * _applyOnAwake is set or whenever ApplyColor is called.
 */
using UnityEngine;

public class ApplyColorReference_Sprite : MonoBehaviour
{
    [SerializeField] private ColorReference _colorReference;
    [SerializeField] private SpriteRenderer[] _renderers;
    [SerializeField] private bool _applyOnAwake;

    private void Awake()
    {
        if (_applyOnAwake)
        {
            ApplyColor();
        }
    }

    public void ApplyColor()
    {
        // If either the array or the colour asset is missing, the call does nothing.
        if(_renderers != null && _colorReference != null)
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                _renderers[i].color = _colorReference.GetColor();
            }
        }
    }
}

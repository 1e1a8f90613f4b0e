/*
 * Asset holding one Color that components read through GetColor.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Misc/ColorReference")]
public class ColorReference : ScriptableObject
{
    [SerializeField] private Color _color;
    
    public Color GetColor()
    {
        return _color;
    }
}

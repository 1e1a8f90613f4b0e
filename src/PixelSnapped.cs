/*
 * Snaps its transform's 2D position to the pixel grid given by _pixelsPerUnit, in edit mode as
 * well as play mode.
 */
using UnityEngine;
using PP2D;


[ExecuteInEditMode]
[DisallowMultipleComponent]
[SelectionBase]
public class PixelSnapped : MonoBehaviour {
    public enum Mode {
        Static,
        Dynamic
    }
    
    [SerializeField] private float _pixelsPerUnit = 1f;
    [SerializeField] private bool _halfPixelOffset;
    [SerializeField] private Mode _mode;
            
    
    private void OnEnable() {
        Apply();
    }

    private void LateUpdate() {
        Apply();
    }

    private void Apply() {
        transform.SetPos2(SnapToPixels(transform.GetPos2(), _pixelsPerUnit, _halfPixelOffset));
        
        // Static mode snaps once and then disables itself in play mode. In edit mode it keeps
        // snapping, and re-enabling it snaps again through OnEnable.
        if (_mode == Mode.Static && Application.isPlaying) {
            this.enabled = false; // disables it after the check is complete
        }
    }

    /// <summary>
    /// Delegates to PP2D_Utility, which decides the rounding.
    /// </summary>
    public static Vector2 SnapToPixels(Vector2 pos, float ppu, bool halfPixelOffset) {
        return PP2D_Utility.SnapToNeatestPixel(pos, ppu, halfPixelOffset);
    }
}

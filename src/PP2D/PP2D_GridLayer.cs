/*
 * Layer component with no members beyond those of PP2D_ALayer.
 */
namespace PP2D {
    using UnityEngine;

    public class PP2D_GridLayer : PP2D_ALayer {

    }
}

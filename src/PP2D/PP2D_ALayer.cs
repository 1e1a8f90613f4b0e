/*
 * Abstract MonoBehaviour base for layer components; it declares no members.
 */
namespace PP2D {
    using UnityEngine;


    public abstract class PP2D_ALayer : MonoBehaviour {
    }
}

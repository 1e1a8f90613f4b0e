/*
 * Prefab component that carries the tile id PP2D_TileSet groups prefabs by, plus a secondary id.
 */
namespace PP2D {
    using UnityEngine;

    public class PP2D_Element : MonoBehaviour {

        /// <summary>
        /// Stays -1 unless set in the inspector.
        /// </summary>
        [SerializeField] private int _tileId = -1;
        [SerializeField] private int _secondaryId;

        public int TileId {
            get { return _tileId; }
        }

        public int SecondaryId {
            get { return _secondaryId; }
        }
    }
}

/*
 * Abstract asset that records which neighbour-mask type its tiles use and returns an element
 * prefab for a tile id.
 */
namespace PP2D {
    using UnityEngine;
    public abstract class PP2D_ASet : ScriptableObject {
        [SerializeField] private PP2D_BitType _bitType;
        
        public PP2D_BitType GetBitType() {
            return _bitType;
        }
        /// <summary>
        /// Passing null as the predicate means no filtering.
        /// </summary>
        public PP2D_Element GetObjectPrefab(int tileBit) {
            return GetObjectPrefab(tileBit, null);
        }
        
        public abstract PP2D_Element GetObjectPrefab(int tileBit, System.Predicate<PP2D_Element> predicate);
    }
}

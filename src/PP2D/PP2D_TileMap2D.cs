/*
 * Sparse grid that stores one tile per integer coordinate in a dictionary keyed by PP2D_Vec2i. A
 * missing coordinate reads as null, which PP2D_BitMapper treats as an empty neighbour.
 */
namespace PP2D {
    using System.Collections.Generic;
    using UnityEngine;

    [System.Serializable]
    public class PP2D_TileMap2D<T> where T : class {
        private Dictionary<PP2D_Vec2i, T> _tiles = new Dictionary<PP2D_Vec2i, T>();

        /// <summary>
        /// Any tile already at coord is overwritten, so a cell never holds two.
        /// </summary>
        public void AddTile(T newTile, PP2D_Vec2i coord) {
            if(_tiles.ContainsKey(coord)) {
                _tiles[coord] = newTile;
                return;
            }

            _tiles.Add(coord, newTile);
        }

        public T GetTileAt(PP2D_Vec2i coord) {
            if (!_tiles.ContainsKey(coord))
                return null;
            return _tiles[coord];
        }

        /// <summary>
        /// A null stored at a coordinate also counts as no tile.
        /// </summary>
        public bool HasTileAt(PP2D_Vec2i coord) {
            return GetTileAt(coord) != null;
        }

        /// <summary>
        /// Returns the removed tile, or null when the cell was empty.
        /// </summary>
        public T RemoveTileAt(PP2D_Vec2i coord) {
            T result = null;
            if(_tiles.ContainsKey(coord)) {
                result = _tiles[coord];
                _tiles.Remove(coord);
            }
            return result;
        }
    }
}

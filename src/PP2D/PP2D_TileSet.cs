/*
 * Holds a list of element prefabs and picks one at random for a tile id, optionally filtered by a
 * predicate. GetObjectPrefab builds a lookup from tile id to prefab list on first use. It rebuilds
 * it whenever the list length differs from the count recorded at the last build, and the inspector
 * button runs the same build by hand.
 */
namespace PP2D {
    using System.Collections.Generic;
    using Sirenix.OdinInspector;
    using UnityEngine;

    [CreateAssetMenu(fileName = "TileSet", menuName = "SelteVan/PP2D/TileSet", order = 0)]
    public class PP2D_TileSet : PP2D_ASet {

        [SerializeField] List<PP2D_Element> _prefabs;

        Dictionary<int, List<PP2D_Element>> _prefabMap;
        int _totalElementCount = 0;
        
        public override PP2D_Element GetObjectPrefab(int tileId, System.Predicate<PP2D_Element> predicate) {

            // _prefabMap is private and not marked for serialization, so after a load it is null
            // and the first call rebuilds it. An edit that keeps the list length unchanged is not
            // detected here.
            if(_prefabMap == null || _totalElementCount != _prefabs.Count) {
                CreateElementMap();
            }

            // -1 is the id GetTileId returns for an unknown bit type; the pick then spans every
            // prefab, whatever its id.
            if(tileId == -1) {
                if(predicate != null) {
                    return PrefabFromPredicate(_prefabs, predicate);
                }
                // The int overload of Random.Range excludes its upper bound, so the index stays
                // within 0 to Count-1.
                return _prefabs[Random.Range(0, _prefabs.Count)];
            }
            
            if(_prefabMap.ContainsKey(tileId)) {
                List<PP2D_Element> prefabs =  _prefabMap[tileId];
                
                if(predicate != null) {
                    return PrefabFromPredicate(prefabs, predicate);
                }
                return prefabs[Random.Range(0, prefabs.Count)];
            }
            // An id with no prefabs gives null, and so does a predicate that rejects every
            // candidate.
            return null;
        }

        private PP2D_Element PrefabFromPredicate(List<PP2D_Element> elements, System.Predicate<PP2D_Element> predicate) {
            List<PP2D_Element> filteredList = elements.FindAll(predicate);

            if(filteredList.Count > 0) {
                return filteredList[Random.Range(0, filteredList.Count)];
            }
            return null;
        }

        // Display the button that calculates the thing
        [Button("Create Dictionary")]
        private void CreateElementMap() {
            // The count is rebuilt with the map and ends equal to _prefabs.Count, which is the
            // value the staleness check compares against. Prefabs that share a TileId keep their
            // list order.
            _totalElementCount = 0;
            _prefabMap = new Dictionary<int, List<PP2D_Element>>();
            for (int i = 0; i < _prefabs.Count; i++) {
                PP2D_Element element = _prefabs[i];
                List<PP2D_Element> elementList = null;
                if(_prefabMap.ContainsKey(element.TileId)) {
                    elementList = _prefabMap[element.TileId];
                } else {
                    elementList = new List<PP2D_Element>();
                    _prefabMap.Add(element.TileId, elementList);
                }
                _totalElementCount++;

                elementList.Add(element);

            }
        }
 
    }
}

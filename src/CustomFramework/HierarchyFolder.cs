using UnityEngine;
using UnityEngine.SceneManagement;

namespace CustomFramework {
    public class HierarchyFolder : MonoBehaviour {
        public enum RemoveMode {
            Never,
            OnBuild,
            OnPlayMode,
            Always
        }

        public RemoveMode FolderRemoveMode = RemoveMode.OnBuild;

        public bool DestroyChildren;

        /// <summary>
        /// Awake runs in play mode only. An OnPlayMode or Always folder hands its children to its
        /// own parent at their world positions, unless they go with it, and is destroyed.
        /// </summary>
        private void Awake() {
            if (FolderRemoveMode == RemoveMode.OnPlayMode || FolderRemoveMode == RemoveMode.Always) {
                while (!DestroyChildren && transform.childCount > 0) {
                    transform.GetChild(0).SetParent(transform.parent, true);
                }
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset. The tag must exist in the
        /// project's tag list.
        /// </summary>
        private void Reset() {
            transform.localPosition = Vector3.zero;
            gameObject.tag = "HierarchyFolder";
        }
    }
}

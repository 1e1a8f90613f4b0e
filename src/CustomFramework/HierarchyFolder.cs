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
        /// Unity calls Reset when the component is added or reset. The tag must exist in the
        /// project's tag list.
        /// </summary>
        private void Reset() {
            transform.localPosition = Vector3.zero;
            gameObject.tag = "HierarchyFolder";
        }
    }
}

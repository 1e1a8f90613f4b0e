namespace CustomFramework {
    using UnityEngine;
    using Sirenix.OdinInspector;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    [System.Serializable]
    public class ResourcePathReference {


        [SerializeField, ReadOnly] private string _resourcePath;

        public string GetResourcePath() {
            return _resourcePath;
        }
        
        public void CheckResourcePath(Object obj) {
#if UNITY_EDITOR
            string resourcePath = "", globalPath = "";
            GetResourcePath(obj, ref globalPath, ref resourcePath);
            _resourcePath = resourcePath;
#endif
        }

        #region STATICS
        public static void GetResourcePath(Object obj, ref string globalPath, ref string resourcePath) {
            string buffer = "";
            GetResourcePath(obj, ref globalPath, ref resourcePath, ref buffer);
        }

        private static void GetResourcePath(Object obj, ref string globalPath, ref string resourcePath, ref string oldGlobalPath) {
#if UNITY_EDITOR
            oldGlobalPath = "";
            globalPath = "";
            resourcePath = "";

            globalPath = AssetDatabase.GetAssetPath(obj);
            int resourcesIndex = globalPath.IndexOf("Resources/");
            if (resourcesIndex >= 0) {
                resourcePath = System.IO.Path.ChangeExtension(globalPath.Substring(resourcesIndex + "Resources/".Length), null);
            }
#endif
        }
        #endregion
    }
}

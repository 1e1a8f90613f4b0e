/*
 * Empty hook whose calls compile only when UNITY_EDITOR is defined.
 */
using System.Diagnostics;
using Object = UnityEngine.Object;

public static class PreloadedAssetsHelper {
    [Conditional("UNITY_EDITOR")]
    public static void AddAssetToPreloadedAssets(Object obj, bool asSingleton) {
    }
}

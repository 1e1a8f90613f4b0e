// Stand-in for Unity's UnityEditor AssetDatabase and Handles, written from the callers in src/ and
// not from Unity's source. An asset's path is the one it was created under; a label is recorded
// in EngineHost.Drawn.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        private static readonly ConditionalWeakTable<Object, string> _paths = new ConditionalWeakTable<Object, string>();

        public static void CreateAsset(Object asset, string path) => _paths.AddOrUpdate(asset, path);

        public static string GetAssetPath(Object assetObject) => assetObject != null && _paths.TryGetValue(assetObject, out string path) ? path : "";
    }

    public static class Handles
    {
        public static void Label(Vector3 position, string text, GUIStyle style)
        {
            EngineHost.Drawn.Add(new Drawing { Kind = "Label", From = position, Text = text, Color = style.normal.textColor, FontSize = style.fontSize });
        }
    }
}

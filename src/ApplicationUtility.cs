/*
 * Static helpers for quitting and for paths. A listener hooked in at load sets IsQuitting once the
 * application starts to quit.
 */
using UnityEngine;

public static class ApplicationUtility
{
    private static bool _isQuitting;
    
    [RuntimeInitializeOnLoadMethod]
    private static void Init()
    {
        Application.quitting += QuittingListener;
    }
    
    public static bool IsQuitting => _isQuitting;

    private static void QuittingListener()
    {
        _isQuitting = true;
    }

    public static void Quit()
    {
        Application.Quit();
    }

    public static string GetDataPathNoAssets()
    {
        string dataPath = Application.dataPath;
        // Example: a dataPath ending in "/Project/Assets" returns "/Project/", so the trailing
        // slash is kept.
        return dataPath.EndsWith("Assets") ? dataPath.Substring(0, dataPath.Length - "Assets".Length) : dataPath;
    }
}

/*
 * Asset that holds a scene name and loads, unloads or looks up that scene through SceneManager.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "SceneRef", menuName = "Misc/SceneRef", order = 1)]
public sealed class SceneRef : ScriptableObject {
    [SerializeField, ReadOnly]
    private string _sceneName;


    public string GetSceneName() {
        return _sceneName;
    }

    /// <summary>
    /// Returns an invalid Scene when SceneManager finds no scene with that name, so check IsValid
    /// before use.
    /// </summary>
    public Scene TryGetLoadedScene() {
        return SceneManager.GetSceneByName(_sceneName);
    }

    public void UnloadScene() {
        Scene scene = SceneManager.GetSceneByName(_sceneName);
        if (scene.isLoaded) {
            SceneManager.UnloadSceneAsync(scene);
        }
    }
    
    public void QuickLoadScene(LoadSceneMode mode, bool async) {
        LoadScene(mode, async);
    }
    
    /// <summary>
    /// A scene that SceneManager already finds by name is skipped, so repeat calls don't load it
    /// twice. The async operation is dropped, so callers can't wait on it.
    /// </summary>
    public void LoadScene(LoadSceneMode mode, bool async) {
        Scene scene = SceneManager.GetSceneByName(_sceneName);
        if (CheckSceneValidOrLoaded(ref scene))
            return;
        
        LoadSceneParameters p = new LoadSceneParameters(mode);
        if (async) {
            SceneManager.LoadSceneAsync(_sceneName, p);            
        }
        else {
            SceneManager.LoadScene(_sceneName, p);
        }
    }

    private static bool CheckSceneValidOrLoaded(ref Scene scene) {
        return scene.IsValid() || scene.isLoaded;
    }
}

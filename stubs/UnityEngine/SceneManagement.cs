// Stand-in for Unity's UnityEngine.SceneManagement, written from the callers in src/ and not from
// Unity's source. Any scene name loads, as an empty scene; an async load or unload is known to
// the scene manager at once and completes when the next frame begins; a single load unloads the
// other scenes, destroying their objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Empty in this stub, unlike Unity, whose AsyncOperation reports isDone and progress and
    /// raises a completed event.
    /// </summary>
    public class AsyncOperation
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;

        public LoadSceneParameters(LoadSceneMode mode)
        {
            loadSceneMode = mode;
        }
    }

    internal class SceneData
    {
        public string Name;
        public bool Loaded;
    }

    public struct Scene
    {
        internal readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name => _data?.Name;

        public bool isLoaded => _data != null && _data.Loaded && SceneManager.Scenes.Contains(_data);

        public bool IsValid() => _data != null && SceneManager.Scenes.Contains(_data);
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> Scenes = new List<SceneData> { new SceneData { Name = "SampleScene", Loaded = true } };
        internal static SceneData ActiveSceneData = Scenes[0];
        private static readonly List<System.Action> _pending = new List<System.Action>();

        public static int sceneCount => Scenes.Count;

        public static Scene GetActiveScene() => new Scene(ActiveSceneData);

        public static Scene GetSceneByName(string name) => new Scene(Scenes.FirstOrDefault(s => s.Name == name));

        /// <summary>
        /// Completes the load before returning in this stub, whereas Unity's LoadScene finishes
        /// loading in the next frame.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters)
        {
            SceneData data = new SceneData { Name = sceneName };
            Scenes.Add(data);
            FinishLoad(data, parameters.loadSceneMode);
            return new Scene(data);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters)
        {
            SceneData data = new SceneData { Name = sceneName };
            Scenes.Add(data);
            _pending.Add(() => FinishLoad(data, parameters.loadSceneMode));
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            _pending.Add(() => Unload(scene._data));
            return new AsyncOperation();
        }

        private static void FinishLoad(SceneData data, LoadSceneMode mode)
        {
            data.Loaded = true;
            if (mode == LoadSceneMode.Single)
            {
                ActiveSceneData = data;
                foreach (SceneData other in Scenes.Where(s => s != data).ToArray())
                    Unload(other);
            }
        }

        private static void Unload(SceneData data)
        {
            if (data == null || !Scenes.Remove(data))
                return;
            foreach (GameObject root in EngineHost.RootsOf(data))
                Object.DestroyImmediate(root);
            if (ActiveSceneData == data && Scenes.Count > 0)
                ActiveSceneData = Scenes[0];
        }

        internal static void CompletePending()
        {
            System.Action[] pending = _pending.ToArray();
            _pending.Clear();
            foreach (System.Action action in pending)
                action();
        }
    }
}

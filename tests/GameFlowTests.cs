/*
 * Checks the game-flow parts of the framework: GameManager handler registration and lifecycle,
 * removal of a second manager, SceneRef loading, SceneSetupBehaviour ordering, ApplicationUtility,
 * locked instantiation and HierarchyFolder. The small handler and setup classes at the top count
 * their callbacks or record calls in fields and static lists, and the tests assert on those. Each
 * test starts with TestHost.NewScene and builds components with TestHost.Build, so private
 * serialized fields are set before Awake runs. TestHost.Frame then advances time. Static lists
 * persist across tests, so the tests that read them clear them first.
 */
using System.Collections.Generic;
using System.Linq;
using CustomFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CustomFramework.Tests
{
    /// <summary>
    /// Counts each lifecycle callback and records which enable path ran, "Game" or "Editor". Tests
    /// can then assert both the path taken and how often each step was called.
    /// </summary>
    public class RecordingScriptableHandler : AScriptableGameHandler, IUpdatableGameHandler, ILateUpdatableGameHandler
    {
        public int Awakes, Starts, Updates, LateUpdates;
        public string EnabledIn;

        protected override void EnableHandlerInGame() => EnabledIn = "Game";
        protected override void EnableHandlerInEditor() => EnabledIn = "Editor";
        public override void AwakeHandler(GameManager gameManager) => Awakes++;
        public override void StartHandler(GameManager gameManager) => Starts++;
        public void UpdateGameHandler() => Updates++;
        public void LateUpdateGameHandler() => LateUpdates++;
    }

    /// <summary>
    /// Mono counterpart without a late update. The counts that matter are on the spawned instance,
    /// not on the prefab component.
    /// </summary>
    public class RecordingMonoHandler : AMonoGameHandler, IUpdatableGameHandler
    {
        public int Awakes, Starts, Updates;

        public override void AwakeHandler(GameManager gameManager) => Awakes++;
        public override void StartHandler(GameManager gameManager) => Starts++;
        public void UpdateGameHandler() => Updates++;
    }

    /// <summary>
    /// Has no members of its own. Implementing INonChildMonoGameHandler is what leads the first
    /// test to expect its instance to have no parent.
    /// </summary>
    public class DetachedMonoHandler : AMonoGameHandler, INonChildMonoGameHandler
    {
    }

    /// <summary>
    /// Returns the live Refs list itself, so refs added after creation are still reported.
    /// </summary>
    public class SceneListHandler : AScriptableGameHandler, ISceneLoadable
    {
        public List<SceneRef> Refs = new List<SceneRef>();

        public IEnumerable<SceneRef> GetAllSceneRefs() => Refs;
    }

    /// <summary>
    /// Under the Custom destroy mode the manager is expected to call DestroyDuplicate. The override
    /// marks that in a static flag and then removes its own game object.
    /// </summary>
    public class CustomRemovedManager : GameManager
    {
        public static bool DuplicateRemoved;

        protected override void DestroyDuplicate()
        {
            DuplicateRemoved = true;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Adds "assetName:rootName" to a static list on every call, which makes the call order
    /// observable. A setup named "A" with root "Root" adds "A:Root".
    /// </summary>
    public class RecordingSceneSetup : ASceneSetup
    {
        public static readonly List<string> Calls = new List<string>();

        public override void SetupScene(SceneSetupBehaviour setup) => Calls.Add(name + ":" + setup.SceneRoot.name);
    }

    /// <summary>
    /// Its Awake instantiates the very prefab it lives on. Instantiating that prefab therefore
    /// causes a nested LockedInstantiate of an original that is still being instantiated, and the
    /// nested result is recorded.
    /// </summary>
    public class SelfInstantiator : MonoBehaviour
    {
        public static GameObject Prefab;
        public static readonly List<GameObject> Results = new List<GameObject>();

        private void Awake() => Results.Add(InstantiateHelper.LockedInstantiate(Prefab));
    }

    public class GameFlowTests
    {
        /// <summary>
        /// Both handler lists are set while the object is inactive, so the manager already sees
        /// them when its Awake runs on activation.
        /// </summary>
        private static GameManager BuildManager(List<AScriptableGameHandler> scriptables, List<AMonoGameHandler> monoPrefabs)
        {
            return TestHost.Build<GameManager>("GameManager", ("_scriptableHandlers", scriptables), ("_monoHandlerPrefabs", monoPrefabs));
        }

        [Fact]
        public void GameManager_RegistersAwakesStartsAndUpdatesItsHandlers()
        {
            TestHost.NewScene();
            var scriptable = ScriptableObject.CreateInstance<RecordingScriptableHandler>();
            var monoPrefab = EngineHost.CreatePrefab("Mono").AddComponent<RecordingMonoHandler>();
            var detachedPrefab = EngineHost.CreatePrefab("Detached").AddComponent<DetachedMonoHandler>();

            GameManager manager = BuildManager(new List<AScriptableGameHandler> { scriptable }, new List<AMonoGameHandler> { monoPrefab, detachedPrefab });

            // This is the instance spawned from monoPrefab, which the next asserts tell apart from
            // the prefab.
            var mono = manager.GetGameHandler<RecordingMonoHandler>();
            Assert.Equal("Game", scriptable.EnabledIn);
            Assert.NotSame(monoPrefab, mono);
            Assert.Same(manager.transform, mono.transform.parent);
            Assert.Null(manager.GetGameHandler<DetachedMonoHandler>().transform.parent);
            // Awake ran once when Build activated the object, but Start has not run yet, because
            // it waits for the first frame.
            Assert.Equal((1, 1, 0, 0), (scriptable.Awakes, mono.Awakes, scriptable.Starts, mono.Starts));

            TestHost.Frame();
            TestHost.Frame();
            // Two frames give one Start and two updates and late updates; Awake is not repeated.
            Assert.Equal((1, 1, 1, 1), (scriptable.Awakes, mono.Awakes, scriptable.Starts, mono.Starts));
            Assert.Equal((2, 2, 2), (scriptable.Updates, scriptable.LateUpdates, mono.Updates));
            Assert.Same(scriptable, GameManager.TryGetGameHandler<RecordingScriptableHandler>());
            // Lookup by the abstract base type is expected to find nothing, even though a derived
            // handler is registered.
            Assert.Null(manager.GetGameHandler<AScriptableGameHandler>());
        }

        [Fact]
        public void GameManager_RefusesDuplicatesAndLateRegistrations()
        {
            TestHost.NewScene();
            var monoPrefab = EngineHost.CreatePrefab("Mono").AddComponent<RecordingMonoHandler>();
            var scriptable = ScriptableObject.CreateInstance<RecordingScriptableHandler>();
            var duplicate = ScriptableObject.CreateInstance<RecordingScriptableHandler>();
            // The scriptable list holds two handlers of the same type, and the mono list holds the
            // same prefab twice.
            GameManager manager = BuildManager(new List<AScriptableGameHandler> { scriptable, duplicate }, new List<AMonoGameHandler> { monoPrefab, monoPrefab });
            TestHost.Frame();

            // Only the first handler of each type registers: the duplicate is never woken, a
            // warning is logged and just one mono instance is spawned.
            Assert.Equal(0, duplicate.Awakes);
            Assert.True(TestHost.Logged(LogType.Warning, "Found multiple"));
            Assert.Single(manager.GetComponentsInChildren<RecordingMonoHandler>());

            // A handler created after the manager's Start is expected to be refused. It should be
            // destroyed by the next frame with a warning and never be registered.
            var late = Object.Instantiate(EngineHost.CreatePrefab("Late").AddComponent<DetachedMonoHandler>());
            TestHost.Frame();
            // Unity's overloaded == is true for a destroyed object, so this checks destruction
            // rather than a real null reference.
            Assert.True(late == null);
            Assert.True(TestHost.Logged(LogType.Warning, "after Start()"));
            Assert.Null(manager.GetGameHandler<DetachedMonoHandler>());
        }

        [Fact]
        public void SecondGameManager_IsRemovedAsItsDestroyModeSays()
        {
            TestHost.NewScene();
            GameManager first = BuildManager(new List<AScriptableGameHandler>(), new List<AMonoGameHandler>());
            // The default destroy mode is expected to remove the whole game object.
            GameManager byObject = TestHost.Build<GameManager>("Second");
            GameObject byObjectGo = byObject.gameObject;
            // Script mode removes only the component: its game object survives, but the component
            // compares equal to null.
            GameManager byScript = TestHost.Build<GameManager>("Third", ("_singletonDestroyMode", SingletonDestroyMode.Script));
            GameObject byScriptGo = byScript.gameObject;
            var custom = TestHost.Build<CustomRemovedManager>("Fourth", ("_singletonDestroyMode", SingletonDestroyMode.Custom));
            TestHost.Frame();

            // In every case the first manager stays the singleton instance.
            Assert.Same(first, GameManager.Instance);
            Assert.True(byObjectGo == null);
            Assert.True(byScriptGo != null && byScript == null);
            Assert.True(CustomRemovedManager.DuplicateRemoved && custom == null);
        }

        [Fact]
        public void ScriptableHandler_EnablesForEditorOutsidePlayMode()
        {
            // In edit mode, creating the asset is expected to take the editor enable path.
            TestHost.NewScene(playMode: false);
            Assert.Equal("Editor", ScriptableObject.CreateInstance<RecordingScriptableHandler>().EnabledIn);
        }

        [Fact]
        public void SceneRef_LoadsOnceUnloadsAndGameManagerGathersRefs()
        {
            TestHost.NewScene();
            var level = ScriptableObject.CreateInstance<SceneRef>();
            EngineHost.SetField(level, "_sceneName", "Level");
            var menu = ScriptableObject.CreateInstance<SceneRef>();
            EngineHost.SetField(menu, "_sceneName", "Menu");

            // Loading the same ref twice loads it only once. Two scenes means the Test scene plus
            // Level.
            level.LoadScene(LoadSceneMode.Additive, false);
            level.LoadScene(LoadSceneMode.Additive, false);
            Assert.True(level.TryGetLoadedScene().isLoaded);
            Assert.Equal(2, SceneManager.sceneCount);

            // An async quick load followed by a second load still gives one Menu scene. It is
            // valid at once but only loaded after a frame.
            menu.QuickLoadScene(LoadSceneMode.Additive, true);
            menu.LoadScene(LoadSceneMode.Additive, true);
            Assert.True(menu.TryGetLoadedScene().IsValid() && !menu.TryGetLoadedScene().isLoaded);
            Assert.Equal(3, SceneManager.sceneCount);
            TestHost.Frame();
            Assert.True(menu.TryGetLoadedScene().isLoaded);

            level.UnloadScene();
            TestHost.Frame();
            Assert.False(level.TryGetLoadedScene().IsValid());

            menu.UnloadScene();
            TestHost.Frame();
            // A Single load replaces every open scene, leaving only Level, which becomes the
            // active scene.
            level.LoadScene(LoadSceneMode.Single, false);
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Assert.Equal(1, SceneManager.sceneCount);

            var loadable = ScriptableObject.CreateInstance<SceneListHandler>();
            loadable.Refs.AddRange(new[] { level, menu });
            // Only handlers implementing ISceneLoadable contribute refs, in list order. The
            // recording handler adds none.
            GameManager manager = BuildManager(new List<AScriptableGameHandler> { ScriptableObject.CreateInstance<RecordingScriptableHandler>(), loadable }, new List<AMonoGameHandler>());
            Assert.Equal(new[] { level, menu }, manager.GetAllSceneRefs().ToArray());
        }

        [Fact]
        public void SceneSetupBehaviour_RunsItsSetupsInListOrderAtStart()
        {
            TestHost.NewScene();
            RecordingSceneSetup.Calls.Clear();
            var second = ScriptableObject.CreateInstance<RecordingSceneSetup>();
            second.name = "B";
            var first = ScriptableObject.CreateInstance<RecordingSceneSetup>();
            first.name = "A";
            Transform root = new GameObject("Root").transform;

            // Building activates the behaviour, yet nothing runs until its Start on the next
            // frame. The run order follows the list, A then B, not the creation order, B first.
            TestHost.Build<SceneSetupBehaviour>("Setup", ("_sceneRoot", root), ("_settings", new List<ASceneSetup> { first, second }));
            Assert.Empty(RecordingSceneSetup.Calls);
            TestHost.Frame();
            Assert.Equal(new[] { "A:Root", "B:Root" }, RecordingSceneSetup.Calls);
        }

        [Fact]
        public void ApplicationUtility_QuitsAndGivesTheDataPathWithoutAssets()
        {
            TestHost.NewScene();
            ApplicationUtility.Quit();
            Assert.True(ApplicationUtility.IsQuitting);
            // The expected path is dataPath with the trailing "Assets" cut off, so a path ending
            // in "/Assets" keeps its final slash.
            Assert.Equal(Application.dataPath.Substring(0, Application.dataPath.Length - "Assets".Length), ApplicationUtility.GetDataPathNoAssets());
        }

        [Fact]
        public void LockedInstantiate_RefusesAnOriginalBeingInstantiated()
        {
            TestHost.NewScene();
            GameObject prefab = EngineHost.CreatePrefab("Self");
            prefab.AddComponent<SelfInstantiator>();
            SelfInstantiator.Prefab = prefab;
            SelfInstantiator.Results.Clear();
            Transform parent = new GameObject("Parent").transform;

            // Covers all four LockedInstantiate overloads: plain, with a parent, with a pose, and
            // with a pose and a parent.
            GameObject plain = InstantiateHelper.LockedInstantiate(prefab);
            GameObject underParent = InstantiateHelper.LockedInstantiate(prefab, parent);
            GameObject placed = InstantiateHelper.LockedInstantiate(prefab, new Vector3(1, 2, 0), Quaternion.identity);
            GameObject placedUnderParent = InstantiateHelper.LockedInstantiate(prefab, new Vector3(3, 4, 0), Quaternion.Euler(0, 0, 90), parent);

            Assert.All(new[] { plain, underParent, placed, placedUnderParent }, go => Assert.True(go != null && go.scene.name == "Test"));
            // Each clone's Awake tried to instantiate its own original while that original was
            // mid-instantiation. All four nested calls returned null, and a warning naming the
            // prefab was logged.
            Assert.Equal(new GameObject[4], SelfInstantiator.Results);
            Assert.True(TestHost.Logged(LogType.Warning, "Prefab: Self"));
            Assert.Same(parent, underParent.transform.parent);
            Assert.Equal(new Vector3(1, 2, 0), placed.transform.position);
            Assert.Same(parent, placedUnderParent.transform.parent);
            Assert.Equal(new Vector3(3, 4, 0), placedUnderParent.transform.position);
            // The angle is compared to three decimal places, since eulerAngles is recomputed from
            // a quaternion.
            Assert.Equal(90f, placedUnderParent.transform.eulerAngles.z, 3);
        }

        [Fact]
        public void HierarchyFolder_ResetsInEditModeAndRemovesItselfInPlayMode()
        {
            TestHost.NewScene(playMode: false);
            GameObject editFolder = new GameObject("EditFolder");
            editFolder.transform.localPosition = new Vector3(1, 2, 3);
            editFolder.AddComponent<HierarchyFolder>();
            // Adding the component in edit mode zeroes the local position and tags the object.
            Assert.Equal(Vector3.zero, editFolder.transform.localPosition);
            Assert.Equal("HierarchyFolder", editFolder.tag);

            TestHost.NewScene();
            Transform parent = new GameObject("Parent").transform;
            parent.position = new Vector3(10, 0, 0);
            // Builds the folder inactive under the parent at local (1,1,0), so the mode and
            // DestroyChildren are set before the component's activation callbacks run.
            GameObject MakeFolder(HierarchyFolder.RemoveMode mode, bool destroyChildren, out Transform[] children)
            {
                GameObject folder = new GameObject("Folder");
                folder.SetActive(false);
                folder.transform.SetParent(parent);
                folder.transform.localPosition = new Vector3(1, 1, 0);
                children = new[] { new GameObject("A").transform, new GameObject("B").transform };
                children[0].SetParent(folder.transform);
                children[0].localPosition = new Vector3(0, 2, 0);
                children[1].SetParent(folder.transform);
                var component = folder.AddComponent<HierarchyFolder>();
                component.FolderRemoveMode = mode;
                component.DestroyChildren = destroyChildren;
                folder.SetActive(true);
                return folder;
            }

            GameObject removed = MakeFolder(HierarchyFolder.RemoveMode.OnPlayMode, false, out Transform[] kept);
            GameObject removedWithChildren = MakeFolder(HierarchyFolder.RemoveMode.Always, true, out Transform[] dropped);
            GameObject onBuild = MakeFolder(HierarchyFolder.RemoveMode.OnBuild, false, out Transform[] stay);
            TestHost.Frame();

            Assert.True(removed == null && removedWithChildren == null && onBuild != null);
            Assert.All(kept, child => Assert.Same(parent, child.parent));
            // A kept child moves to the parent but keeps its world position. Local (0,2,0), plus
            // the folder's (1,1,0), plus the parent's (10,0,0), gives (11,3,0).
            Assert.Equal(new Vector3(11, 3, 0), kept[0].position);
            Assert.True(dropped[0] == null && dropped[1] == null);
            // OnBuild folders stay in play mode, and so do their children.
            Assert.Same(onBuild.transform, stay[0].parent);
        }
    }
}

/*
 * Singleton that owns the game handlers, at most one per concrete type, looked up by that type.
 * Its Awake registers the listed scriptable handlers, instantiates the mono handler prefabs, and
 * then calls AwakeHandler on every handler that is not a mono handler. Mono handlers that register
 * themselves get AwakeHandler at registration instead. Start closes registration and calls
 * StartHandler on every registered handler. Update and LateUpdate forward to the handlers that
 * implement the updatable interfaces.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : ASingleton<GameManager>, ISceneLoadable
{
    [Header("GameManager")]
    public bool DebugLogs = false;
    [SerializeField] protected List<AScriptableGameHandler> _scriptableHandlers;
    [SerializeField] protected List<AMonoGameHandler> _monoHandlerPrefabs;
    
    /// <summary>
    /// Keyed by the handler's concrete runtime type, so GetGameHandler&lt;T&gt; finds a handler
    /// only when T is exactly that class, not a base class or interface.
    /// </summary>
    protected Dictionary<Type, IGameHandler> _gameHandlerDictionary;
    protected List<IUpdatableGameHandler> _updatables;
    protected List<ILateUpdatableGameHandler> _lateUpdatables;

    /// <summary>
    /// True only until Start; registering after that is refused with a warning.
    /// </summary>
    private bool _canRegisterHandlers = true;

    protected override void SingletonAwake()
    {
        _gameHandlerDictionary = new Dictionary<Type, IGameHandler>();
        _updatables = new List<IUpdatableGameHandler>();
        _lateUpdatables = new List<ILateUpdatableGameHandler>();
        
        //register at first the scriptables
        for(int i = 0; i < _scriptableHandlers.Count; i++)
        {
            RegisterGameHandler(_scriptableHandlers[i]);
        }

        for (int i = 0; i < _monoHandlerPrefabs.Count; i++)
        {
            // Instantiate runs an active prefab's Awake immediately, so AMonoGameHandler
            // subclasses try to register during this loop.
            Instantiate(_monoHandlerPrefabs[i]);
        }

        //awake after monos are set
        foreach (IGameHandler gameHandler in _gameHandlerDictionary.Values)
        {
            // Mono handlers are skipped because RegisterGameHandler already called AwakeHandler on
            // them.
            if (!(gameHandler is AMonoGameHandler))
            {
                gameHandler.AwakeHandler(this);
            }
        }
    }

    protected virtual void Start()
    {
        //set to false so no one can register afterwards
        _canRegisterHandlers = false;

        // Dictionary enumeration order is unspecified, so one StartHandler must not rely on
        // another handler having started first.
        foreach (IGameHandler gameHandler in _gameHandlerDictionary.Values)
        {
            gameHandler.StartHandler(this);
        }
    }

    protected virtual void Update()
    {
        // Handlers run in registration order, and the index loop avoids allocating an enumerator.
        for(int i = 0; i < _updatables.Count; i++)
        {
            _updatables[i].UpdateGameHandler();
        }
    }

    protected virtual void LateUpdate()
    {
        for (int i = 0; i < _lateUpdatables.Count; i++)
        {
            _lateUpdatables[i].LateUpdateGameHandler();
        }
    }

    /// <summary>
    /// Returns the IGameHandler of given type.
    /// </summary>
    /// <typeparam name="T">IGameHandler type.</typeparam>
    /// <returns></returns>
    public T GetGameHandler<T>() where T : class, IGameHandler
    {
        if (_gameHandlerDictionary.TryGetValue(typeof(T), out IGameHandler gh))
        {
            return gh as T;
        }

        // Returns null when no handler of exactly that type is registered.
        return default;
    }

    /// <summary>
    /// Returns an IGameHandler that is present at the current running GameManager instance. If GameManager is not present it returns null.
    /// </summary>
    /// <typeparam name="T">IGameHandler type.</typeparam>
    /// <returns></returns>
    public static T TryGetGameHandler<T>() where T : class, IGameHandler
    {
        GameManager gameManager = GameManager.Instance;
        if (gameManager)
        {
            return gameManager.GetGameHandler<T>();
        }
        return null;
    }

    /// <summary>
    /// Registers the given IGameHandler. Mono handlers get AwakeHandler() called right after registering. Can NOT be called after the awake stage of the GameManager.
    /// </summary>
    /// <param name="handler"></param>
    /// <returns></returns>
    public bool RegisterGameHandler(IGameHandler handler)
    {
        if(handler == null)
        {
            Debug.LogWarning("GameManager had a IGameHandler that was null. Please check.", gameObject);
            return false;
        }

        if (!_canRegisterHandlers)
        {
            Debug.LogWarning("Can't register GameHandlers after Start() has been called. Register earlier! " + handler.GetType().Name, gameObject);
            return false;
        }

        Type t = handler.GetType();
        if (!_gameHandlerDictionary.ContainsKey(t))
        {
            _gameHandlerDictionary.Add(t, handler);

            AMonoGameHandler monoGameHandler = handler as AMonoGameHandler;
            // A mono handler is moved under this transform unless it implements
            // INonChildMonoGameHandler, and then it is awakened immediately.
            if(monoGameHandler)
            {
                if (!(monoGameHandler is INonChildMonoGameHandler))
                {
                    monoGameHandler.transform.SetParent(this.transform);
                }
                monoGameHandler.AwakeHandler(this);
            }

            // A handler implementing both updatable interfaces is added to both lists.
            if(handler is IUpdatableGameHandler updatable)
            {
                _updatables.Add(updatable);
            }

            if(handler is ILateUpdatableGameHandler lateUpdatableGameHandler)
            {
                _lateUpdatables.Add(lateUpdatableGameHandler);
            }
            
            if (DebugLogs)
            {
                Debug.Log("Registered IGameHandler: " + handler.GetType().Name, gameObject);
            }
            return true;
        }
        else
        {
            // The duplicate is not stored; an AMonoGameHandler receiving false destroys its own
            // GameObject.
            Debug.LogWarning("Found multiple '" + handler.GetType() + "' on GameManager, not allowed!", this);
            return false;
        }
    }

    public IEnumerable<SceneRef> GetAllSceneRefs()
    {
        // Only the scriptable handlers are searched, and scene refs are yielded lazily as the
        // caller iterates.
        foreach (var handler in _scriptableHandlers)
        {
            if (handler is ISceneLoadable loadable)
            {
                foreach(var sceneRef in loadable.GetAllSceneRefs())
                {
                    yield return sceneRef;
                }
            }
        }
    }
}

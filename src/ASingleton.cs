using UnityEngine;

/// <summary>
/// MonoBehaviour base that keeps one instance of T. The first instance becomes Instance in its
/// Awake, before SingletonAwake runs. A later instance does not replace it and is removed as its
/// SingletonDestroyMode says.
/// </summary>
public abstract class ASingleton<T> : MonoBehaviour where T : ASingleton<T>
{
    [SerializeField] private SingletonDestroyMode _singletonDestroyMode = SingletonDestroyMode.GameObject;

    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        if (Instance)
        {
            RemoveDuplicate();
            return;
        }

        Instance = (T)this;
        SingletonAwake();
    }

    protected abstract void SingletonAwake();

    /// <summary>
    /// Removes a later instance when the mode is Custom.
    /// </summary>
    protected virtual void DestroyDuplicate()
    {
    }

    protected virtual void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void RemoveDuplicate()
    {
        switch (_singletonDestroyMode)
        {
            case SingletonDestroyMode.GameObject:
                Destroy(gameObject);
                break;
            case SingletonDestroyMode.Script:
                Destroy(this);
                break;
            case SingletonDestroyMode.Custom:
                DestroyDuplicate();
                break;
        }
    }
}

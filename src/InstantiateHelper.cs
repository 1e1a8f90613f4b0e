/*
 * Prevents an object from being instantiated again while its own instantiation is still running,
 * as when a component's Awake on the new copy spawns the same prefab. Each overload marks the
 * original as busy, calls Object.Instantiate, then clears the mark. A nested request for the same
 * original is refused with a warning and gets null.
 */
using System.Collections.Generic;
using UnityEngine;

public static class InstantiateHelper
{
    /// <summary>
    /// Holds originals whose Instantiate call has not yet returned; different originals can nest
    /// freely.
    /// </summary>
    private static HashSet<Object> _objectsBeingInstantiated;

    static InstantiateHelper()
    {
        _objectsBeingInstantiated = new HashSet<Object>();
    }

    public static T LockedInstantiate<T>(T original) where T : Object
    {
        if (LockIntern(original))
            return default;
        // Instantiate runs before ReleaseIntern is entered, so the original stays locked for the
        // whole call.
        return ReleaseIntern(original, Object.Instantiate(original));
    }
    
    public static T LockedInstantiate<T>(T original, Transform parent) where T : Object
    {
        if (LockIntern(original))
            return default;
        return ReleaseIntern(original, Object.Instantiate(original, parent));
    }
    
    public static T LockedInstantiate<T>(T original, Vector3 pos, Quaternion rotation) where T : Object
    {
        if (LockIntern(original))
            return default;
        return ReleaseIntern(original, Object.Instantiate(original, pos, rotation));
    }
    
    public static T LockedInstantiate<T>(T original, Vector3 pos, Quaternion rotation, Transform parent) where T : Object
    {
        if (LockIntern(original))
            return default;
        return ReleaseIntern(original, Object.Instantiate(original, pos, rotation, parent));
    }

    private static bool LockIntern<T>(T original) where T : Object
    {
        if (_objectsBeingInstantiated.Contains(original))
        {
            Debug.LogWarning($"It is not allowed to instantiated during its instantiation process. Is needed use Start() instead of Awake(). Prefab: {original.name}", original);
            return true;
        }
        
        _objectsBeingInstantiated.Add(original);
        return false;
    }

    private static T ReleaseIntern<T>(T original, T instance) where T : Object
    {
        _objectsBeingInstantiated.Remove(original);
        return instance;
    }
}

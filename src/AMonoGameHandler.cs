/*
 * Base for MonoBehaviour handlers that register themselves with the GameManager singleton in
 * Awake; the manager then calls AwakeHandler and StartHandler on them.
 */
using UnityEngine;

public abstract class AMonoGameHandler : MonoBehaviour, IGameHandler
{
    protected virtual void Awake()
    {
        RegisterToGameManager();
    }

    protected void RegisterToGameManager()
    {
        GameManager gameManager = GameManager.Instance;
        if(gameManager)
        {
            // If registration is refused (null, too late or a duplicate type), the whole
            // GameObject is destroyed. With no GameManager present, the handler just stays
            // unregistered.
            if (!gameManager.RegisterGameHandler(this))
            {
                Destroy(gameObject);
            }
        }
    }

    public virtual void AwakeHandler(GameManager gameManager)
    {
        
    }

    public virtual void StartHandler(GameManager gameManager)
    {
        
    }
}

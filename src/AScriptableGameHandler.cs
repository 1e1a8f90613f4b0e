using UnityEngine;

public abstract class AScriptableGameHandler : ScriptableObject, IGameHandler
{
    #if UNITY_EDITOR
    protected const string BASE_CREATE_MENU = "ScriptableHandlers/";
    #endif

    public bool DebugLogs = false;

    protected virtual void OnEnable()
    {
        if (ScriptableObjectUtility.IsGameModeOnEnable())
        {
            EnableHandlerInGame();
        }
        else
        {
            EnableHandlerInEditor();
        }
    }

    protected virtual void EnableHandlerInGame()
    {

    }

    protected virtual void EnableHandlerInEditor()
    {

    }

    public virtual void AwakeHandler(GameManager gameManager)
    {
        
    }

    public virtual void StartHandler(GameManager gameManager)
    {
        
    }
}

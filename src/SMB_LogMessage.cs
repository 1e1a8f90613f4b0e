/*
 * Animator state behaviour that logs a configured message at a chosen severity each time its state
 * is entered.
 */
using System;
using UnityEngine;

public class SMB_LogMessage : StateMachineBehaviour
{
    [SerializeField] private string _msg;
    [SerializeField] private LogType _logType;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Each LogType maps to the matching Debug call, with this behaviour asset as the log
        // context.
        switch (_logType)
        {
            case LogType.Error:
                Debug.LogError(_msg, this);
                break;
            case LogType.Assert:
                Debug.LogAssertion(_msg, this);
                break;
            case LogType.Warning:
                Debug.LogWarning(_msg, this);
                break;
            case LogType.Log:
                Debug.Log(_msg, this);
                break;
            case LogType.Exception:
                // At the Exception level, the message is wrapped in a new Exception so that it
                // goes through Debug.LogException.
                Debug.LogException(new Exception(_msg), this);
                break;
        }
    }
}

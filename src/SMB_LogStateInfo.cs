/*
 * Animator state behaviour that, on every state entry, logs its message with the layer index and
 * both state hashes.
 */
using UnityEngine;

public class SMB_LogStateInfo : StateMachineBehaviour
{
    [SerializeField] private string _msg = "";

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log($"Msg: {_msg}. LayerIndex: {layerIndex}. FullHash: {stateInfo.fullPathHash}. ShortHash: {stateInfo.shortNameHash}");
    }
}

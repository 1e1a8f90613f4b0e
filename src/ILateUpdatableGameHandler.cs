/*
 * One parameterless late-update callback that a game handler implements.
 */
using UnityEngine;

public interface ILateUpdatableGameHandler
{
    void LateUpdateGameHandler();
}

/*
 * One parameterless update callback that a game handler implements.
 */
using UnityEngine;

public interface IUpdatableGameHandler
{
    void UpdateGameHandler();
}

/*
 * Awake and start callbacks for a handler, each given the GameManager.
 */
using UnityEngine;

public interface IGameHandler
{
    void AwakeHandler(GameManager gameManager);
    void StartHandler(GameManager gameManager);

}

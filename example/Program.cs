/*
 * Drives a small scene by hand. It enters play mode, then makes a scriptable handler and a prefab
 * that holds a mono handler. It fills the private handler lists of an inactive GameManager through
 * EngineHost.SetField and only then activates it. It steps frames one at a time, presses and
 * releases Space around single frames to query a Jump action, and then quits.
 */
using System;
using System.Collections.Generic;
using CustomFramework.InputHandling;
using UnityEngine;

/// <summary>
/// A scriptable handler as a game would write one.
/// </summary>
public class ScoreHandler : AScriptableGameHandler, IUpdatableGameHandler
{
    protected override void EnableHandlerInGame()
    {
        Console.WriteLine("ScoreHandler.EnableHandlerInGame");
    }

    public override void AwakeHandler(GameManager gameManager)
    {
        Console.WriteLine("ScoreHandler.AwakeHandler");
    }

    public override void StartHandler(GameManager gameManager)
    {
        Console.WriteLine("ScoreHandler.StartHandler");
    }

    public void UpdateGameHandler()
    {
        Console.WriteLine("ScoreHandler.UpdateGameHandler, frame " + Time.frameCount);
    }
}

/// <summary>
/// A mono handler as a game would write one; GameManager instantiates it from its prefab.
/// </summary>
public class EnemySpawner : AMonoGameHandler, ILateUpdatableGameHandler
{
    public override void AwakeHandler(GameManager gameManager)
    {
        // transform.parent.name throws if the spawner has no parent at the time this runs.
        Console.WriteLine("EnemySpawner.AwakeHandler, child of " + transform.parent.name);
    }

    public override void StartHandler(GameManager gameManager)
    {
        Console.WriteLine("EnemySpawner.StartHandler");
    }

    public void LateUpdateGameHandler()
    {
        Console.WriteLine("EnemySpawner.LateUpdateGameHandler, frame " + Time.frameCount);
    }
}

/// <summary>
/// Does the host's part: starts play mode, builds a scene, runs frames, presses a key.
/// </summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.StartPlayMode();

        ScoreHandler score = ScriptableObject.CreateInstance<ScoreHandler>();
        // The prefab object lies outside every scene, so this EnemySpawner itself gets no Awake or
        // other messages; only copies that Instantiate makes from it are woken.
        EnemySpawner spawnerPrefab = EngineHost.CreatePrefab("EnemySpawner").AddComponent<EnemySpawner>();

        GameObject managerObject = new GameObject("GameManager");
        // The object is inactive while the component is added, because ComponentAdded wakes a
        // behaviour only on an active object; GameManager's Awake therefore cannot run before the
        // two SetField calls below.
        managerObject.SetActive(false);
        GameManager manager = managerObject.AddComponent<GameManager>();
        manager.DebugLogs = true;
        // SetField looks for the private field on the class and its base classes, assigns it and
        // sends OnValidate; a name that matches no field throws MissingFieldException.
        EngineHost.SetField(manager, "_scriptableHandlers", new List<AScriptableGameHandler> { score });
        EngineHost.SetField(manager, "_monoHandlerPrefabs", new List<AMonoGameHandler> { spawnerPrefab });
        managerObject.SetActive(true);

        EngineHost.RunFrame(1f / 60f);
        EngineHost.RunFrame(1f / 60f);

        InputAction jump = ScriptableObject.CreateInstance<InputAction>();
        EngineHost.SetField(jump, "_actionName", "Jump");
        // The key is only held here, between frames; the query comes after the next RunFrame,
        // which begins with Input.BeginFrame.
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.RunFrame(1f / 60f);
        Console.WriteLine("Space pressed; Jump clicked: " + InputSystem.IsActionClicked(jump));
        EngineHost.ReleaseKey(KeyCode.Space);
        EngineHost.RunFrame(1f / 60f);
        Console.WriteLine("Space released; Jump released: " + InputSystem.IsActionReleased(jump));

        ApplicationUtility.Quit();
        Console.WriteLine("ApplicationUtility.IsQuitting: " + ApplicationUtility.IsQuitting);
    }
}

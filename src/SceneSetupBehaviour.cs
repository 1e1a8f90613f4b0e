/*
 * In Start, runs each ASceneSetup asset in list order and hands it this component so it can reach
 * SceneRoot.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneSetupBehaviour : MonoBehaviour
{
    [SerializeField] private Transform _sceneRoot;
    [SerializeField] private List<ASceneSetup> _settings;

    public Transform SceneRoot => _sceneRoot;

    private void Start()
    {
        for (int i = 0; i < _settings.Count; i++)
        {
            _settings[i].SetupScene(this);
        }
    }
}

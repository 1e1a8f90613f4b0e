/*
 * Asset base for a setup step that SceneSetupBehaviour runs in its Start.
 */
using UnityEngine;

public abstract class ASceneSetup : ScriptableObject
{
    public abstract void SetupScene(SceneSetupBehaviour setup);
}

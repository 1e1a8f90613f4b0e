/// <summary>
/// Three ways to change a GameObject's active state: activate, deactivate or toggle.
/// </summary>
public enum EGameObjectActivation { Activate, Deactivate, Toggle}

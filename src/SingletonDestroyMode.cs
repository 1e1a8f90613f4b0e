using UnityEngine;

// GENERAL
public enum SingletonDestroyMode { GameObject, Script, Custom}

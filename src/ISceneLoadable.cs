/*
 * Returns the scene references that an implementer exposes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface ISceneLoadable
{
    IEnumerable<SceneRef> GetAllSceneRefs();
}

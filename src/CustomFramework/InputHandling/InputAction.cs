/*
 * An asset that holds one action name, which InputSystem uses to look up that action's bindings in
 * the active group.
 */
namespace CustomFramework.InputHandling
{
    using UnityEngine;

    public class InputAction : ScriptableObject
    {
        #region Variables

        [SerializeField]
        private string _actionName = "";

        #endregion Variables

        #region Properties
        public string ActionName { get { return _actionName; } }

        #endregion Properties
    }
}

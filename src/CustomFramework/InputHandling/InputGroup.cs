/*
 * Holds the bindings of one input scheme and maps each action name to a list of handles built from
 * parsed file entries. InputSystem fills a group through AddInputHandle while reading a file, then
 * queries it whenever a caller asks about an action. An action counts as clicked, pressed or
 * released when any of its handles reports so. Unknown action names give false or "-", plus a
 * warning when InputSystem.LogWarnings is set.
 */
namespace CustomFramework.InputHandling
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// InputGroup manages a certain set of inputs
    /// </summary>
    public class InputGroup
    {
        #region Variables

        private string _groupName;
        /// <summary>
        /// One action can have several bindings, kept in the order they appeared in the file.
        /// </summary>
        private Dictionary<string, List<AInputHandle>> _actionsToInputHandles;

        #endregion Variables

        #region Functions

        public string GroupName { get { return _groupName; } }

        public InputGroup(string groupName)
        {
            _groupName = groupName;
            _actionsToInputHandles = new Dictionary<string, List<AInputHandle>>();
        }

        public bool IsActionClicked(string name)
        {
            List<AInputHandle> inputHandles = GetActionListFromActionName(name);
            if (inputHandles != null)
            {
                for (int i = 0; i < inputHandles.Count; i++)
                {
                    // Returns on the first match, so with bindings Space and Return, either key
                    // alone triggers the action.
                    if (inputHandles[i].IsClicked())
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                // Only names that were never added reach this branch. An action whose handles all
                // failed to parse has an empty list and returns false without a warning.
                if (InputSystem.LogWarnings)
                {
                    Debug.LogWarning("ActionName " + name + " not found in group " + _groupName);
                }
                return false;
            }
        }

        public bool IsActionPressed(string name)
        {
            List<AInputHandle> inputHandles = GetActionListFromActionName(name);
            if (inputHandles != null)
            {
                for (int i = 0; i < inputHandles.Count; i++)
                {
                    if (inputHandles[i].IsPressed())
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                if (InputSystem.LogWarnings)
                {
                    Debug.LogWarning("ActionName " + name + " not found in group " + _groupName);
                }
                return false;
            }
        }

        public bool IsActionReleased(string name)
        {
            List<AInputHandle> inputHandles = GetActionListFromActionName(name);
            if (inputHandles != null)
            {
                for (int i = 0; i < inputHandles.Count; i++)
                {
                    if (inputHandles[i].IsReleased())
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                if (InputSystem.LogWarnings)
                {
                    Debug.LogWarning("ActionName " + name + " not found in group " + _groupName);
                }
                return false;
            }
        }

        public void AddInputHandle(InputSystem.ParsedInputEntry mainKey, string actionName, InputSystem.ParsedInputEntry modifierKey)
        {
            if (!_actionsToInputHandles.ContainsKey(actionName))
            {
                // The list is created before the handle, so an action whose binding fails to parse
                // still exists, with an empty list.
                _actionsToInputHandles.Add(actionName, new List<AInputHandle>());
            }

            List<AInputHandle> inputHandles = GetActionListFromActionName(actionName);

            // Returns null after logging when the type or key string is bad; that binding is
            // dropped.
            AInputHandle inputHandle = AInputHandle.CreateInputActionFromStringGeneric(mainKey.InputType, mainKey.InputKey, actionName, modifierKey);
            if (inputHandle != null)
            {
                inputHandles.Add(inputHandle);
            }
        }

        public string GetLocalizedText(string actionName)
        {
            List<AInputHandle> inputHandles = GetActionListFromActionName(actionName);    
            if(inputHandles != null && inputHandles.Count > 0)
            {
                // Only the first binding's text is shown. An unknown action or an empty list gives
                // "-".
                return inputHandles[0].GetLocalizedText();
            }
            return "-";
        }

        private List<AInputHandle> GetActionListFromActionName(string actionName)
        {
            List<AInputHandle> inputHandles;
            if (!_actionsToInputHandles.TryGetValue(actionName, out inputHandles))
            {
                return null;
            }
            return inputHandles;
        }

        #endregion Functions
    }
}

/*
 * Keeps one active InputGroup loaded from a .j2d file in StreamingAssets and answers action
 * queries against it. The static constructor loads the group named by DefaultInputScheme when the
 * class is first used, and LoadCurrentGroupFromFile can replace it later; a failed load keeps the
 * previous group. The InputAction overloads check for null, forward to the string overloads and
 * raise the matching event on a true result. The string overloads return false when no group is
 * loaded. Loading splits each action's entries into an optional modifier part and a main key part,
 * then hands them to InputGroup.AddInputHandle.
 */
namespace CustomFramework.InputHandling
{
    using System.Collections.Generic;
    using CustomFramework.MIDALIO2D;
    using UnityEngine;
    using System.IO;

    /// <summary>
    /// Input System manages several input groups. Only one group can be active at a time. The rest is simply stored.
    /// </summary>
    public static class InputSystem
    {
        #region Variables

        private static InputGroup _activeGroup = null;

        /// <summary>
        /// Read by InputGroup to decide whether unknown action names are logged.
        /// </summary>
        public static bool LogWarnings = true;
        /// <summary>
        /// The static constructor reads this before any outside code can assign it, so changing it
        /// later does not affect the first load.
        /// </summary>
        public static string DefaultInputScheme = "inputDefault";

        #endregion Variables

        /// <summary>
        /// Raised only by the InputAction overloads below; queries through the string overloads
        /// fire no event.
        /// </summary>
        public static GenericEvent<InputAction> InputEventClicked = new GenericEvent<InputAction>();
        public static GenericEvent<InputAction> InputEventPressed = new GenericEvent<InputAction>();
        public static GenericEvent<InputAction> InputEventReleased = new GenericEvent<InputAction>();

        #region constructor

        static InputSystem()
        {
            // If the file is missing, _activeGroup stays null, so every query returns false and
            // every text lookup returns "-" until a later load succeeds.
            _activeGroup = LoadGroupFromStreamingAssets(DefaultInputScheme);
        }

        #endregion constructor

        #region functions

        public static bool IsActionClicked(InputAction action)
        {
            if(action == null)
            {
                Debug.LogError("InputAction passed to InputSystem was null. Please fix!");
                return false;
            }
            bool isClicked = IsActionClicked(action.ActionName);
            if (isClicked)
            {
                // Called on every query that returns true, so asking about the same action twice
                // in a frame calls InvokeEvent twice.
                InputEventClicked.InvokeEvent(action, null);
            }
            return isClicked;
        }

        public static bool IsActionPressed(InputAction action)
        {
            if (action == null)
            {
                Debug.LogError("InputAction passed to InputSystem was null. Please fix!");
                return false;
            }
            bool isPressed = IsActionPressed(action.ActionName);
            if (isPressed)
            {
                InputEventPressed.InvokeEvent(action, null);
            }
            return isPressed;
        }

        public static bool IsActionReleased(InputAction action)
        {
            if (action == null)
            {
                Debug.LogError("InputAction passed to InputSystem was null. Please fix!");
                return false;
            }
            bool isReleased = IsActionReleased(action.ActionName);
            if (isReleased)
            {
                InputEventReleased.InvokeEvent(action, null);
            }
            return isReleased;
        }

        public static bool IsActionClicked(string actionName)
        {
            // The && keeps a null group from being dereferenced, so calls made before any
            // successful load give false.
            return _activeGroup != null && _activeGroup.IsActionClicked(actionName);
        }

        public static bool IsActionPressed(string actionName)
        {
            return _activeGroup != null && _activeGroup.IsActionPressed(actionName);
        }

        public static bool IsActionReleased(string actionName)
        {
            return _activeGroup != null && _activeGroup.IsActionReleased(actionName);
        }

        public static void LoadCurrentGroupFromFile(string groupName, bool forceReload)
        {
            // With no active group the left side is null, which differs from any non-null
            // groupName, so the first named load always runs.
            if(_activeGroup?.GroupName != groupName | forceReload)
            {
                // A failed load returns null, and ?? keeps the current group instead of clearing
                // it.
                _activeGroup = LoadGroupFromStreamingAssets(groupName) ?? _activeGroup;
            }
        }

        public static string GetLocalizedText(InputAction inputKey)
        {
            return GetLocalizedText(inputKey.ActionName);
        }

        public static string GetLocalizedText(string actionName)
        {
            if(_activeGroup != null)
            {
                return _activeGroup.GetLocalizedText(actionName);
            }
            return "-";
        }

        private static InputGroup LoadGroupFromFile(string groupName, string filePath)
        {
            if (!File.Exists(filePath))
            {
                Debug.LogError("Input Config at path " + filePath + " was not found!");
                return null;
            }

            char[] split = new char[] { '.' };
            char[] modifierSplit = new char[] { '+' };

            InputGroup inputGroup = new InputGroup(groupName);

            string[] stringLines = File.ReadAllLines(filePath);

            MIDALIO2D_Reader reader = new MIDALIO2D_Reader(true);
            // The result maps each action name to its entries. Each entry's Value is one binding
            // string such as "KeyCode.Space" or "KeyCode.LeftShift+KeyCode.A".
            Dictionary<string, List<MIDALIO2D_Data>> inputData = reader.ParseFromCollection(stringLines, new MIDALIO2D_Reader.ContextInfo(filePath));

            ParsedInputEntry mainKey = null;
            ParsedInputEntry modifierKey = null;

            foreach (KeyValuePair<string, List<MIDALIO2D_Data>> item in inputData)
            {
                string actionName = item.Key;
                List<MIDALIO2D_Data> actionInputs = item.Value;

                mainKey = null;
                modifierKey = null;

                for (int i = 0; i < actionInputs.Count; ++i)
                {
                    string actionInput = actionInputs[i].Value;

                    // Only the first two parts of a split on '+' are used.
                    // "KeyCode.LeftShift+KeyCode.A" gives modifier LeftShift and main key A, and
                    // any third part is ignored. A trailing "+" leaves an empty main part, which
                    // CreateFrom rejects, so that entry is skipped.
                    if (actionInput.Contains("+"))
                    {
                        string[] modifierSplits = actionInput.Split(modifierSplit);
                        // A malformed modifier gives null here, and the binding is then added
                        // without a modifier.
                        modifierKey = ParsedInputEntry.CreateFrom(modifierSplits[0], filePath, split);
                        mainKey = ParsedInputEntry.CreateFrom(modifierSplits[1], filePath, split);
                    }
                    else
                    {
                        modifierKey = null;
                        mainKey = ParsedInputEntry.CreateFrom(actionInput, filePath, split);
                    }

                    // Entries whose main part failed to parse are skipped. If all of an action's
                    // entries fail, the action is never added, so queries for it log the not-found
                    // warning.
                    if (mainKey != null)
                    {
                        inputGroup.AddInputHandle(mainKey, actionName, modifierKey);
                    }
                }
            }

            Debug.Log("<b>[INPUT]</b> Loaded InputGroup from " + filePath);

            return inputGroup;
        }

        private static InputGroup LoadGroupFromStreamingAssets(string groupName)
        {
            // For groupName "inputDefault" this is the StreamingAssets path, a separator, then
            // "inputDefault.j2d".
            string filePath = string.Format("{0}{1}{2}.j2d", Application.streamingAssetsPath, Path.DirectorySeparatorChar,  groupName);
            return LoadGroupFromFile(groupName,filePath);
        }
        #endregion functions

        #region types

        /// <summary>
        /// Intermediate class to hold a parsed input. Is used as a input type and a input key.
        /// </summary>
        public class ParsedInputEntry
        {
            /// <summary>
            /// Matched later against the EInputType names by AInputHandle.
            /// </summary>
            public string InputType;
            public string InputKey;

            private ParsedInputEntry(string inputType, string inputKey)
            {
                this.InputType = inputType;
                this.InputKey = inputKey;
            }

            /// <summary>
            /// Used to create <see cref="ParsedInputEntry"/>. Returns null if parsing was not successful.
            /// </summary>
            /// <param name="typeAndKey">The string containing type and key</param>
            /// <param name="filePath">The current file path</param>
            /// <param name="split">characters used to split both parts</param>
            /// <returns>A new <see cref="ParsedInputEntry "/> or null</returns>
            public static ParsedInputEntry CreateFrom(string typeAndKey, string filePath, char[] split)
            {
                // Requires exactly one '.'. "KeyCode.Space" gives type "KeyCode" and key "Space",
                // while "Space" or "Mouse.0.1" log an error and return null.
                string[] splits = typeAndKey.Split(split);
                if(splits.Length != 2)
                {
                    Debug.LogError("Error while trying to parse " + typeAndKey + " from file " + filePath);
                    return null;
                }
                return new ParsedInputEntry(splits[0], splits[1]);
            }
        }


        #endregion types
    }
}

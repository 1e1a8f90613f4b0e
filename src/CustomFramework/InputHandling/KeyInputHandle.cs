/*
 * Turns a type and key read from an input file into an object that polls Unity's Input class for
 * one binding. CreateInputActionFromStringGeneric parses the type into EInputType and the optional
 * modifier into a KeyCode. CreateAction then builds a KeyInputHandle for keyboard keys or a
 * MouseInputHandle for mouse buttons. Both kinds require the modifier to be held for clicks and
 * presses, but report releases from the main key or button alone. Each also supplies a short
 * display text for its binding.
 */
namespace CustomFramework.InputHandling
{
    using UnityEngine;

    public abstract class AInputHandle
    {
        #region Enums

        /// <summary>
        /// Matched by name against the type part of a binding, such as "KeyCode" or "Mouse".
        /// </summary>
        public enum EInputType
        {
            KeyCode,
            Mouse
        }

        #endregion Enums

        #region Variables

        /// <summary>
        /// Set once in the constructor and not changed afterwards.
        /// </summary>
        private string _actionName;

        #endregion Variables


        #region Functions

        public abstract bool IsClicked();

        public abstract bool IsPressed();

        public abstract bool IsReleased();

        public abstract string GetLocalizedText();

        #endregion Functions

        #region Properties

        public string ActionName { get { return _actionName; } }

        #endregion Properties

        protected AInputHandle(string actionName)
        {
            _actionName = actionName;
        }

        /// <summary>
        /// Helper function to create an <see cref="AInputHandle"/> from strings. Can be useful when reading from save files.
        /// </summary>
        /// <param name="inputTypeString">The type of input. Can be used to parse <see cref="EInputType"/>.</param>
        /// <param name="inputKeyString">The primary key string. Will be parsed depending on <see cref="EInputType"/>.</param>
        /// <param name="actionName">Same action name as in the input file</param>
        /// <param name="modifierKey">Additional optional modifier key. Can be null.</param>
        /// <returns>Depending on the <see cref="EInputType"/>, a new instance of an implementation of <see cref="AInputHandle"/> will be returned or null.</returns>
        public static AInputHandle CreateInputActionFromStringGeneric(string inputTypeString, string inputKeyString, string actionName, InputSystem.ParsedInputEntry modifierKey)
        {
            EInputType inputType;
            // Enum.TryParse also accepts numbers, so "1" gives Mouse, while "7" parses to an
            // undefined value that reaches the unknown-enum branch of CreateAction. Matching is
            // case-sensitive, so "keycode" fails.
            if(!System.Enum.TryParse(inputTypeString, out inputType))
            {
                Debug.LogError("Could not parse EInputType from string: " + inputTypeString + ". Was read from action: " + actionName);
                return null;
            }

            KeyCode modifierEnum = KeyCode.None;
            // The modifier's type part is not read; its key part is always parsed as a KeyCode.
            if (modifierKey != null)
            {
                // On failure TryParse sets modifierEnum to KeyCode.None, so after the error the
                // handle is built without a modifier instead of being dropped.
                if (!System.Enum.TryParse(modifierKey.InputKey, out modifierEnum))
                {
                    Debug.LogError("Could not parse modifier KeyCode from string: " + modifierKey.InputKey + ". Was read from action: " + actionName + ".");
                }
            }
            
            return CreateAction(inputType, inputKeyString, actionName, modifierEnum);
        }

        private static AInputHandle CreateAction(EInputType inputType, string inputKeyString, string actionName, KeyCode modifierKey)
        {
            switch (inputType)
            {
                case EInputType.KeyCode:
                    KeyCode keyCode;
                    if (!System.Enum.TryParse(inputKeyString, out keyCode))
                    {
                        Debug.LogError("Could not parse KeyCode from string: " + inputKeyString + ". Was read from action: " + actionName + ".");
                        return null;
                    }
                    return new KeyInputHandle(actionName, keyCode, modifierKey);
                case EInputType.Mouse:
                    int mouseButton;
                    // The key part is the button index, so "Mouse.0" gives button 0; any integer
                    // string parses here.
                    if (!int.TryParse(inputKeyString, out mouseButton))
                    {
                        Debug.LogError("Could not parse int from string: " + inputKeyString + ". Was read from action: " + actionName + ".");
                        return null;
                    }
                    return new MouseInputHandle(actionName, mouseButton, modifierKey);
            }
            // Reached only by EInputType values that have no case, such as an out-of-range number
            // accepted by TryParse above.
            Debug.LogError(string.Format("Unknown enum for EInputType: {0}", inputType));
            return null;
        }
    }

    public class KeyInputHandle : AInputHandle
    {
        #region Variables

        private KeyCode _key;
        /// <summary>
        /// KeyCode.None means the binding has no modifier, and the modifier check is skipped.
        /// </summary>
        private KeyCode _modifierKey;

        #endregion Variables

        public KeyInputHandle(string actionName ,KeyCode key) : this(actionName, key, KeyCode.None)
        {

        }
        
        public KeyInputHandle(string actionName, KeyCode key, KeyCode modifier) : base(actionName)
        {
            _key = key;
            _modifierKey = modifier;
        }

        #region Functions

        public override bool IsClicked()
        {
            // When a modifier is set, it must be held this frame. Shift+A then needs Shift down
            // while A goes down this frame, and A alone does nothing.
            if (_modifierKey != KeyCode.None)
            {
                if (!Input.GetKey(_modifierKey))
                {
                    return false;
                }
            }
            return Input.GetKeyDown(_key);
        }

        public override bool IsPressed()
        {
            if (_modifierKey != KeyCode.None)
            {
                if (!Input.GetKey(_modifierKey))
                {
                    return false;
                }
            }
            return Input.GetKey(_key);
        }

        public override bool IsReleased()
        {
            // The modifier is not checked, so releasing the key counts even if the modifier was
            // let go first.
            return Input.GetKeyUp(_key);
        }

        public override string GetLocalizedText()
        {
            string name = _key.ToString();
            // Shortens number-row names, so Alpha1 becomes "1". Other names, such as Space, are
            // returned unchanged.
            if (name.StartsWith("Alpha"))
            {
                name = name.Replace("Alpha", "");
            }
            return name;
        }

        #endregion Functions
    }

    public class MouseInputHandle : AInputHandle
    {
        #region Variables

        /// <summary>
        /// The button index passed to Unity's Input.GetMouseButton family of calls.
        /// </summary>
        private int _mouseButton;
        private KeyCode _modifierKey;

        #endregion Variables

        public MouseInputHandle(string actionName, int mouseButton) : this(actionName, mouseButton, KeyCode.None)
        {
            
        }

        public MouseInputHandle(string actionName, int mouseButton, KeyCode modifier) : base(actionName)
        {
            _mouseButton = mouseButton;
            _modifierKey = modifier;
        }

        #region Functions

        public override bool IsClicked()
        {
            if (_modifierKey != KeyCode.None)
            {
                if (!Input.GetKey(_modifierKey))
                {
                    return false;
                }
            }
            return Input.GetMouseButtonDown(_mouseButton);
        }

        public override bool IsPressed()
        {
            if (_modifierKey != KeyCode.None)
            {
                if (!Input.GetKey(_modifierKey))
                {
                    return false;
                }
            }
            return Input.GetMouseButton(_mouseButton);
        }

        public override bool IsReleased()
        {
            // As with the key handle, a release ignores the modifier.
            return Input.GetMouseButtonUp(_mouseButton);
        }

        public override string GetLocalizedText()
        {
            // Buttons 0 and 1 show "LMB" and "RMB"; every other index shows the fixed text
            // "MouseX".
            switch (_mouseButton)
            {
                case 0: return "LMB";
                case 1: return "RMB";
            }
            return "MouseX";
        }

        #endregion Functions
    }
}

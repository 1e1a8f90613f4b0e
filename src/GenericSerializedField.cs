/*
 * Stores a value as text together with a type key chosen in an Odin dropdown, and turns the text
 * back into a typed object on demand. Each constructor rebuilds two dictionaries that map a type
 * key to a parser and to an editor draw function. Only the draw map decides which types the
 * dropdown offers, while the parse map decides what GetValue and TryGetValue return. Subclasses
 * extend both maps through the protected Add methods and can override GetTypeList to list extra
 * keys.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class GenericSerializedField
{
    private const string BOOLEAN = "bool";
    private const string FLOAT = "float";
    
    private const string INT = "int";
    
    private const string STRING = "string";
    
    /// <summary>
    /// Keyed by the same strings as _type, and holds the four built-in parsers in both
    /// constructors.
    /// </summary>
    private Dictionary<string, Func<string, object>> _conversionFunction;
    /// <summary>
    /// Starts empty, and only the flag constructor or AddCustomEditorDrawFunction fill it, so a
    /// field built with no arguments offers no types in the dropdown.
    /// </summary>
    private Dictionary<string, Func<string, GenericSerializedField, string>> _editorFunctions;
    /// <summary>
    /// Holds the selected type key; FormerlySerializedAs lets data saved under the old field name
    /// load into it.
    /// </summary>
    [FormerlySerializedAs("_currentTypeSelection")] [SerializeField, ValueDropdown(nameof(GetTypeList))] private string _type;
    [SerializeField, CustomValueDrawer(nameof(CustomObjectValueDrawer))] private string _value;

    public string RawValue => _value;

    /// <summary>
    /// C# picks this constructor for a call with no arguments, because it prefers a constructor
    /// that needs no default parameters. It leaves _type empty, so GetValue returns null until a
    /// type is set.
    /// </summary>
    public GenericSerializedField()
    {
        _conversionFunction = new Dictionary<string, Func<string, object>>
        {
            { BOOLEAN, ConvertBool },
            { FLOAT , ConvertFloat },
            { INT, ConvertInt },
            { STRING, ConvertString },

        };
        _editorFunctions = new Dictionary<string, Func<string, GenericSerializedField,string>>();
        _type = "";
    }
    
    public GenericSerializedField(
        bool isBooleanEnabled = true, bool isFloatEnabled = true, bool isIntEnabled = true, bool isStringEnabled = true)
    {
        _conversionFunction = new Dictionary<string, Func<string, object>>
        {
            { BOOLEAN, ConvertBool },
            { FLOAT , ConvertFloat },
            { INT, ConvertInt },
            { STRING, ConvertString }
        };
        _editorFunctions = new Dictionary<string, Func<string, GenericSerializedField,string>>();
        _type = "";
        
        // Each enabled flag overwrites _type, so the last one in the order bool, float, string,
        // int wins: with all defaults the initial type is int, and with only bool and float
        // enabled it is float.
        if (isBooleanEnabled)
        {
            _editorFunctions.Add(BOOLEAN, DrawBooleanField);
            _type = BOOLEAN;
        }

        if (isFloatEnabled)
        {
            _editorFunctions.Add(FLOAT, DrawFloatField);
            _type = FLOAT;
        }
        
        if (isStringEnabled)
        {
            _editorFunctions.Add(STRING, DrawStringField);
            _type = STRING;
        }
        
        if (isIntEnabled)
        {
            _editorFunctions.Add(INT, DrawIntField);
            _type = INT;
        }
        
    }

    public object GetValue()
    {
        // An empty or unregistered _type finds no parser and yields null.
        if (_conversionFunction.TryGetValue(_type, out var func))
        {
            return func(_value);
        }

        return null;
    }

    public T TryGetValue<T>()
    {
        if (_conversionFunction.TryGetValue(_type, out var func))
        {
            object result = func(_value);

            // The parsers return boxed values, so the cast needs the exact type: a field of type
            // int read as TryGetValue<float> throws here, is logged, and returns 0f.
            try
            {
                return (T) result;
            }
            catch (Exception e)
            {
                Debug.LogError("Conversion in GenericSerializedField failed! " + e.Message);
            }
        }

        return default;
    }

    /// <summary>
    /// The first registration for a key wins, and later calls with the same key are ignored without
    /// notice, including attempts to replace the built-in parsers.
    /// </summary>
    protected void AddCustomConversionFunction(string key, Func<string, object> func)
    {
        if(!_conversionFunction.ContainsKey(key))
            _conversionFunction.Add(key,func);
    }

    protected void AddCustomEditorDrawFunction(string key, Func<string, GenericSerializedField, string> func)
    {
        if(!_editorFunctions.ContainsKey(key))
            _editorFunctions.Add(key,func);
    }

    protected virtual IList<ValueDropdownItem<string>> GetTypeList()
    {
        // Only the four built-in keys are checked, and they appear in the fixed order Bool, Float,
        // Int, String whatever order the constructor added them in.
        var ret = new List<ValueDropdownItem<string>>();
        if (_editorFunctions != null)
        {
            if(_editorFunctions.ContainsKey(BOOLEAN))
                ret.Add(new ValueDropdownItem<string>("Bool", BOOLEAN));
            
            if(_editorFunctions.ContainsKey(FLOAT))
                ret.Add(new ValueDropdownItem<string>("Float", FLOAT));
            
            if(_editorFunctions.ContainsKey(INT))
                ret.Add(new ValueDropdownItem<string>("Int", INT));
            
            if(_editorFunctions.ContainsKey(STRING))
                ret.Add(new ValueDropdownItem<string>("String", STRING));
        }

        return ret;
    }

    private static object ConvertBool(string input)
    {
        // bool.TryParse accepts "true" or "false" in any letter case; text such as "1" or "yes"
        // fails, is logged and reads as false.
        if (bool.TryParse(input, out var res))
        {
            return res;
        }

        Debug.Log("Conversion of " + input + " into bool failed in GenericSerializedField");
        return false;
    }

    private static object ConvertFloat(string input)
    {
        // Parsing uses the invariant culture, so the stored text reads the same in every locale.
        if (float.TryParse(input, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var res))
        {
            return res;
        }

        Debug.Log("Conversion of " + input + " into float failed in GenericSerializedField");
        return 0f;
    }
    
    private static object ConvertInt(string input)
    {
        // Text that is not a whole number or exceeds the int range, for example "3000000000", is
        // logged and reads as 0.
        if (int.TryParse(input, out var res))
        {
            return res;
        }

        Debug.Log("Conversion of " + input + " into int failed in GenericSerializedField");
        return 0;
    }

    private static object ConvertString(string input)
    {
        return input;
    }

    private string CustomObjectValueDrawer(string value, GUIContent label)
    {
        return "";
    }

    private static string DrawBooleanField(string value, GenericSerializedField context)
    {
        return "";
    }
    
    private static string DrawFloatField(string value, GenericSerializedField context)
    {
        return "";
    }

    private static string DrawIntField(string value, GenericSerializedField context)
    {
        return "";
    }
    
    private static string DrawStringField(string value, GenericSerializedField context)
    {
        return "";
    }
}

// Stand-in for Odin Inspector's Sirenix.OdinInspector attributes and ValueDropdownItem<T>,
// written from the callers in src/ and not from Odin's source. They only mark fields.
using System;

namespace Sirenix.OdinInspector
{
    public sealed class ReadOnlyAttribute : Attribute
    {
    }

    public sealed class RequiredAttribute : Attribute
    {
    }

    public sealed class ShowInInspectorAttribute : Attribute
    {
    }

    public sealed class DisableInPlayModeAttribute : Attribute
    {
    }

    public sealed class ShowIfAttribute : Attribute
    {
        /// <summary>
        /// The condition and value are discarded; Odin's ShowIfAttribute keeps them in its
        /// Condition and Value members, which its inspector reads.
        /// </summary>
        public ShowIfAttribute(string condition, object optionalValue)
        {
        }
    }

    public sealed class MinValueAttribute : Attribute
    {
        public MinValueAttribute(double minValue)
        {
        }
    }

    public sealed class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group)
        {
        }
    }

    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name)
        {
        }
    }

    public sealed class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string valuesGetter)
        {
        }
    }

    public sealed class CustomValueDrawerAttribute : Attribute
    {
        public CustomValueDrawerAttribute(string action)
        {
        }
    }

    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;

        public ValueDropdownItem(string text, T value)
        {
            Text = text;
            Value = value;
        }
    }
}

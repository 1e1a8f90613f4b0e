/*
 * A ScriptableObject asset, creatable from Unity's Create menu, that stores one tag string and its
 * value, readable but not settable from code.
 */
using UnityEngine;

namespace CustomFramework.Localization
{
    [CreateAssetMenu()]
    public class GlobalLocalizationTag : ScriptableObject
    {
        [SerializeField]
        private string _tag;
        public string Tag { get { return _tag; } }
        [SerializeField]
        private string _value;
        public string Value { get { return _value; } }
    }
}

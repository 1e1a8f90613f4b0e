/*
 * Holds one serializable string key/value pair in public fields; ToString joins them as
 * "key:value" without escaping either part.
 */
namespace CustomFramework.MIDALIO2D
{
    using System;
    using UnityEngine;

    [Serializable]
    public class MIDALIO2D_Data
    {
        public string Key;
        public string Value;

        public MIDALIO2D_Data(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public override string ToString()
        {
            return Key + ":" + Value;
        }
    }
}

namespace CustomFramework.Editor {
    using System.Collections.Generic;
    using System.Reflection;
    using System;
    using UnityEngine;

    using BindingFlags = System.Reflection.BindingFlags;


    public static class SerializedFieldReflections {

        /// <summary>
        /// For types derived from these, recursion stops below them, so their own fields and those
        /// of their bases are never listed.
        /// </summary>
        private static readonly HashSet<Type> BaseTypeFieldSkips;

        /// <summary>
        /// This generates serialized field list. gets both public and private serialized fields. 
        /// To get the private fields they have to have the attribue [SerializeField] over them.
        /// </summary>
        private const BindingFlags TARGET_FIELD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static List<FieldInfo> GetSerializedFields(Type t, Type attributeType) {
            List<FieldInfo> fieldInfos = new List<FieldInfo>();

            GetSerializedFieldsWithAttribute(t, ref fieldInfos, attributeType);

            return fieldInfos;
        }

        /// <summary>
        /// DeclaredOnly makes each level return just its own fields, so the recursion lists each
        /// field once.
        /// </summary>
        private static void GetSerializedFieldsWithAttribute(Type t, ref List<FieldInfo> fieldInfos, Type attributeType) {

            Type baseType = t.BaseType;
            // Recursivly add all base fields first so that base stuff gets drawn first
            if(baseType != null && BaseTypeFieldSkips.Contains(baseType) == false) {
                GetSerializedFieldsWithAttribute(baseType, ref fieldInfos, attributeType);
            }
            int levelStart = fieldInfos.Count;

            foreach (FieldInfo field in t.GetFields(TARGET_FIELD_FLAGS)) {

                if(IsFieldSerialized(field)) {
                    // A null attributeType accepts every serialized field.
                    if(attributeType == null) {
                        fieldInfos.Add(field);
                        continue;
                    } else if(field.GetCustomAttribute(attributeType, true) != null) {
                        fieldInfos.Add(field);

                    }
                }

            }

            // The sort covers only this level's fields, so the base-class fields stay in front.
            fieldInfos.Sort(levelStart, fieldInfos.Count - levelStart, Comparer<FieldInfo>.Create((x, y) => {
                // Sort by field creation date rather than by alphabeticall since we already did that once for each inheriting structure.
                return x.MetadataToken.CompareTo(y.MetadataToken);
            }));
        }

        /// <returns><see langword="true"/> if field is serialized by Unity</returns>
        public static bool IsFieldSerialized(FieldInfo field) {
            return IsPubliclySerialized(field) || IsPrivatelySerialized(field);
        }

        /// <summary>
        /// Public fields count unless they are marked [NonSerialized].
        /// </summary>
        private static bool IsPubliclySerialized(FieldInfo field) {
            return field.IsPublic && field.GetCustomAttribute<NonSerializedAttribute>() == null;
        }


        /// <summary>
        /// Protected or private fields need [SerializeField]. Internal fields pass neither check
        /// and are left out.
        /// </summary>
        private static bool IsPrivatelySerialized(FieldInfo field) {
            return (field.IsFamily || field.IsPrivate) && field.GetCustomAttribute<SerializeField>() != null;
        }

        /// <summary>
        /// Runs before the first member access, so the skip set is filled before any recursion.
        /// </summary>
        static SerializedFieldReflections() {
            BaseTypeFieldSkips = new HashSet<Type>() {
                typeof(MonoBehaviour), typeof(ScriptableObject)
            };
        }
    }
}

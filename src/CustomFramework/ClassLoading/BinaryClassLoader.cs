/*
 * Stores ILoadableClass objects with BinaryFormatter and, on load, limits the types the formatter
 * may create to those reachable from the requested class. One formatter is built in the
 * constructor and reused. Each load gives it a fresh SavedTypesBinder for typeof(T), whose
 * BindToType rejects any type outside that set, which makes Deserialize throw. On any exception,
 * both load and save log it, close the stream and delete the file, so a file that fails to read is
 * removed rather than kept for the next attempt.
 */
namespace CustomFramework.ClassLoading
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;
    using UnityEngine;

    public class BinaryClassLoader : AClassLoader
    {
        #region Variables

        /// <summary>
        /// Shared by every load and save of this instance; its Binder is replaced at the start of
        /// each load.
        /// </summary>
        private BinaryFormatter _binaryFormatter;

        #endregion Variables

        #region Functions

        public BinaryClassLoader()
        {
            _binaryFormatter = CreateDefaultFormatter();
        }

        protected override bool LoadFileIntern<T>(ref T data, string fullFilePath)
        {
            FileStream file = null;
            try
            {
                file = File.Open(fullFilePath, FileMode.Open);
                // Set before Deserialize so that the allowed set matches the type the caller asked
                // for. A file holding another class fails to bind and is deleted below.
                _binaryFormatter.Binder = new SavedTypesBinder(typeof(T));
                data = (T)_binaryFormatter.Deserialize(file);
                file.Close();
                file = null;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                if (file != null)
                {
                    file.Close();
                }
                // Deletes the source file after any failure, including a type the binder rejects
                // or a failed cast to T.
                TryDeleteFile(fullFilePath);
                return false;
            }
            return true;
        }

        protected override bool SaveFileIntern<T>(T data, string fullFilePath)
        {
            FileStream file = null;
            try
            {
                file = File.Create(fullFilePath);
                _binaryFormatter.Serialize(file, data);
                file.Close();
                file = null;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                if (file != null)
                {
                    file.Close();
                }
                // Removes the partly written file so that a later LoadFile does not read a
                // truncated stream.
                TryDeleteFile(fullFilePath);
                return false;
            }
            return true;
        }

        private static BinaryFormatter CreateDefaultFormatter()
        {
            // With FormatterAssemblyStyle.Simple the stream records assembly names without
            // versions, and BindToType joins that name with the type name for Type.GetType.
            return new BinaryFormatter()
            {
                TypeFormat = FormatterTypeStyle.TypesAlways,
                AssemblyFormat = FormatterAssemblyStyle.Simple,
                FilterLevel = TypeFilterLevel.Full
            };
        }

        #endregion Functions

        /// <summary>
        /// Binds only the loaded class and the types its serialized fields can hold, so a file that
        /// was replaced or edited cannot make the formatter create any other type.
        /// </summary>
        private sealed class SavedTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Filled once by the constructor; lookups during deserialization only read it.
            /// </summary>
            private readonly HashSet<Type> _allowedTypes = new HashSet<Type>();

            public SavedTypesBinder(Type loadedType)
            {
                Allow(loadedType);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // A name that does not resolve gives null and is rejected in the same way as a
                // type outside the set.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type " + typeName + " is not part of the loaded class.");
                }
                return type;
            }

            /// <summary>
            /// Generic types of the core library, such as the comparer and pairs a Dictionary stores,
            /// are allowed when all their type arguments are.
            /// </summary>
            private bool IsAllowed(Type type)
            {
                // Checks exact types only, so a field declared as a base class admits that class
                // but not a subclass instance stored in it. For a field of type Dictionary<string,
                // int>, the stream's KeyValuePair<string, int>[] passes the array branch and then
                // the generic branch, because Allow added both type arguments.
                return _allowedTypes.Contains(type)
                    || (type.IsArray && IsAllowed(type.GetElementType()))
                    || (type.IsGenericType && type.Assembly == typeof(object).Assembly && Array.TrueForAll(type.GetGenericArguments(), IsAllowed));
            }

            private void Allow(Type type)
            {
                // Add returns false for a type already seen, which ends the recursion on cycles
                // such as a class with a field of its own type.
                if (!_allowedTypes.Add(type))
                {
                    return;
                }
                if (type.HasElementType)
                {
                    Allow(type.GetElementType());
                }
                foreach (Type argument in type.GetGenericArguments())
                {
                    Allow(argument);
                }
                // Walks up the base types with DeclaredOnly, so private fields declared in base
                // classes are added as well; a single GetFields call on the derived type would not
                // return them.
                for (Type t = type; t != null; t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Fields marked [NonSerialized] are never written, so their types are left
                        // out.
                        if (!field.IsNotSerialized)
                        {
                            Allow(field.FieldType);
                        }
                    }
                }
            }
        }
    }
}

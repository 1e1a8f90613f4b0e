namespace CustomFramework.ClassLoading
{
    using System.IO;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;
    using UnityEngine;

    public class BinaryClassLoader : AClassLoader
    {
        #region Variables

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
                TryDeleteFile(fullFilePath);
                return false;
            }
            return true;
        }

        private static BinaryFormatter CreateDefaultFormatter()
        {
            return new BinaryFormatter()
            {
                TypeFormat = FormatterTypeStyle.TypesAlways,
                AssemblyFormat = FormatterAssemblyStyle.Simple,
                FilterLevel = TypeFilterLevel.Full
            };
        }

        #endregion Functions
    }
}

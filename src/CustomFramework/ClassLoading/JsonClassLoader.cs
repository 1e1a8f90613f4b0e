/*
 * Stores ILoadableClass objects as indented JSON through Unity's JsonUtility. Read and write
 * errors are not caught here and reach the caller of LoadFile or SaveFile as exceptions.
 */
namespace CustomFramework.ClassLoading
{
    using UnityEngine;
    using System.IO;

    public class JsonClassLoader : AClassLoader
    {
        protected override bool LoadFileIntern<T>(ref T data, string fullFilePath)
        {
            string content = File.ReadAllText(fullFilePath);
            data = JsonUtility.FromJson<T>(content);
            return true;
        }

        protected override bool SaveFileIntern<T>(T data, string fullFilePath)
        {
            string content = JsonUtility.ToJson(data, true);
            File.WriteAllText(fullFilePath, content);
            return true;
        }
    }
}

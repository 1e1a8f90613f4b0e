/*
 * Saves and loads objects that implement ILoadableClass as files in a directory, and leaves the
 * file format to subclasses through SaveFileIntern and LoadFileIntern. The public methods build
 * the full path. They call the object's BeforeSaving hook before writing and its AfterLoading hook
 * only after a read succeeds, and they report failures as a false result.
 */
namespace CustomFramework.ClassLoading
{
    using System.IO;
    using UnityEngine;

    public abstract class AClassLoader
    {
        #region Functions

        public bool SaveFile<T>(T data, string path, string fileName) where T : ILoadableClass
        {
            // Directory.CreateDirectory also succeeds when the directory already exists, so saving
            // into an existing folder follows the normal path.
            DirectoryInfo dirInfo = Directory.CreateDirectory(path);
            if (dirInfo.Exists)
            {
                string fullFilePath = GetFullFilePath(path, fileName);
                // The hook runs before the format-specific write, so any changes it makes to the
                // object are what gets stored.
                data.BeforeSaving(path, fileName, fullFilePath);
                if (SaveFileIntern(data, fullFilePath))
                {
                    return true;
                }
                else
                {
                    Debug.LogWarning("Could not save '" + fullFilePath + "'" + " as class " + typeof(T).Name);
                    return false;
                }
            }
            else
            {
                Debug.LogError("Path " + path + " does not exist and could not be created for some reason.");
            }
            return false;
        }

        public bool LoadFile<T>(ref T data, string basePath, string fileName) where T : ILoadableClass
        {
            string fullFilePath = GetFullFilePath(basePath, fileName);
            // A missing file returns false with no log and without calling the subclass.
            if (File.Exists(fullFilePath))
            {
                if (LoadFileIntern<T>(ref data, fullFilePath))
                {
                    // Runs on the instance that the subclass placed in data, not on the one passed
                    // in, because LoadFileIntern may replace it.
                    data.AfterLoading(basePath, fileName, fullFilePath);
                    return true;
                }
            }
            return false;
        }

        public bool TryDeleteFile(string basePath, string fileName)
        {
            string fullFilePath = GetFullFilePath(basePath, fileName);
            return TryDeleteFile(fullFilePath);
        }

        /// <summary>
        /// Returns false when there is nothing to delete; exceptions thrown by File.Delete reach
        /// the caller.
        /// </summary>
        public bool TryDeleteFile(string fullFilePath)
        {
            if (File.Exists(fullFilePath))
            {
                File.Delete(fullFilePath);
                return true;
            }
            return false;
        }

        protected abstract bool SaveFileIntern<T>(T data, string fullFilePath) where T : ILoadableClass;

        protected abstract bool LoadFileIntern<T>(ref T data, string fullFilePath) where T : ILoadableClass;

        /// <summary>
        /// Joins the two parts with the platform separator and does no other checks. For example,
        /// path "Saves" and fileName "slot1.dat" give "Saves/slot1.dat" where the separator is '/'.
        /// </summary>
        public static string GetFullFilePath(string path, string fileName)
        {
            return path + Path.DirectorySeparatorChar + fileName;
        }

        #endregion Functions
    }
}

/*
 * Two hooks run around saving and loading, each given the file's paths.
 */
namespace CustomFramework.ClassLoading
{
    public interface ILoadableClass
    {
        void BeforeSaving(string basePath, string fileName, string fullPath);
        void AfterLoading(string basePath, string fileName, string fullPath);
    }
}

// Replaces the PCLStorage package (not served here): the app's local storage is a real folder on
// this machine, named by the setting WELNEVIK_LOCAL_STORAGE (default: the user's local app data).
using System;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Only OpenIfExists is defined here, while PCLStorage also has GenerateUniqueName,
    /// ReplaceExisting and FailIfExists; CreateFolderAsync ignores the option and always opens or
    /// creates.
    /// </summary>
    public enum CreationCollisionOption
    {
        OpenIfExists
    }

    public interface IFolder
    {
        string Path { get; }

        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();

        class LocalFileSystem : IFileSystem
        {
            public IFolder LocalStorage
            {
                get
                {
                    var path = Environment.GetEnvironmentVariable("WELNEVIK_LOCAL_STORAGE");
                    if (string.IsNullOrEmpty(path))
                        path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WelneVik");
                    System.IO.Directory.CreateDirectory(path);
                    return new Folder(path);
                }
            }
        }
    }

    class Folder : IFolder
    {
        public Folder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            System.IO.Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new Folder(path));
        }
    }
}

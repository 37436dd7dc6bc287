// Stand-in for the Xam.Plugin.Media camera (not served here; a camera is a device). The "camera"
// takes its picture from the image file named by the setting WELNEVIK_CAMERA_IMAGE and stores it
// under the options' Directory and Name in local storage; with no such file there is no camera.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        public bool RotateImage { get; set; }

        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FileCamera();

        class FileCamera : IMedia
        {
            static string Picture => Environment.GetEnvironmentVariable("WELNEVIK_CAMERA_IMAGE");

            public Task<bool> Initialize() => Task.FromResult(true);

            public bool IsCameraAvailable => !string.IsNullOrEmpty(Picture) && File.Exists(Picture);

            public bool IsTakePhotoSupported => IsCameraAvailable;

            public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var folder = await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync(options.Directory, PCLStorage.CreationCollisionOption.OpenIfExists);
                var path = Path.Combine(folder.Path, options.Name);
                File.Copy(Picture, path, true);
                return new MediaFile(path);
            }
        }
    }
}

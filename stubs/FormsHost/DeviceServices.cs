// Stand-in for the device services that the Android head registers with DependencyService: the
// device's details (this machine's), image resizing (SkiaSharp), and the gallery picker, which
// "picks" the image file named by the setting WELNEVIK_GALLERY_IMAGE, or cancels without one.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SkiaSharp;
using WelneVik.Library.Helpers;
using WelneVik.Library.Models;

namespace WelneVik.FormsHost
{
    class DeviceServices : IDeviceInfo, Controls.IMediaService, Controls.IPicturePicker
    {
        public device_info GetDeviceInfo()
        {
            return new device_info
            {
                platform = RuntimeInformation.OSDescription,
                model = Read("/sys/devices/virtual/dmi/id/product_name") ?? RuntimeInformation.OSArchitecture.ToString(),
                brand = Read("/sys/devices/virtual/dmi/id/sys_vendor") ?? "unknown",
                name = Environment.MachineName,
                os_version = Environment.OSVersion.VersionString
            };
        }

        static string Read(string path) => File.Exists(path) ? File.ReadAllText(path).Trim() : null;

        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            using (var codec = SKCodec.Create(new MemoryStream(imageData)))
            using (var original = SKBitmap.Decode(codec))
            using (var resized = original.Resize(new SKImageInfo((int)width, (int)height), new SKSamplingOptions(SKFilterMode.Linear)))
            using (var image = SKImage.FromBitmap(resized))
            {
                var format = codec.EncodedFormat == SKEncodedImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
                using (var data = image.Encode(format, 90))
                    return data.ToArray();
            }
        }

        public Task<Stream> GetImageStreamAsync()
        {
            var path = Environment.GetEnvironmentVariable("WELNEVIK_GALLERY_IMAGE");
            return Task.FromResult<Stream>(!string.IsNullOrEmpty(path) && File.Exists(path) ? File.OpenRead(path) : null);
        }
    }
}

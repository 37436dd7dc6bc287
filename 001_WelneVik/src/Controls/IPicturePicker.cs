using System.IO;
using System.Threading.Tasks;

namespace WelneVik.Controls
{
    /// <summary>
    /// Device service: picks an image from the device's gallery; null when the pick is cancelled.
    /// </summary>
    public interface IPicturePicker
    {
        Task<Stream> GetImageStreamAsync();
    }
}

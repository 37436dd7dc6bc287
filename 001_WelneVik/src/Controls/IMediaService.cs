namespace WelneVik.Controls
{
    /// <summary>
    /// Device service: resizes image bytes, used for thumbnails and before upload.
    /// </summary>
    public interface IMediaService
    {
        byte[] ResizeImage(byte[] imageData, float width, float height);
    }
}

/*
 * An Image that also carries an attachment object alongside its picture.
 */
using WelneVik.Library.Models;
using Xamarin.Forms;

namespace WelneVik.Controls
{
    class AttachmentImage : Image
    {
        public attachment Attachment;
    }
}

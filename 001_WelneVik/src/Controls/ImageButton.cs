/*
 * A Button subclass with no added members or styling.
 */
using Xamarin.Forms;

namespace WelneVik.Controls
{
    class ImageButton : Button
    {
        public ImageButton()
        {
        }
    }
}

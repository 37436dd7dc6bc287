/*
 * A Label preset to black text at font size 20.
 */
using Xamarin.Forms;

namespace WelneVik.Controls
{
    class FieldLabel : Label
    {
        public FieldLabel()
        {
            FontSize = 20;
            TextColor = Color.Black;
        }
    }
}

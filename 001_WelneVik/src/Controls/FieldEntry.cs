/*
 * An Entry with a white background, black size-18 text and a 40-unit height request.
 */
using Xamarin.Forms;

namespace WelneVik.Controls
{
    public class FieldEntry : Entry
    {
        public FieldEntry()
        {
            BackgroundColor = Color.White;
            TextColor = Color.Black;
            FontSize = 18;
            HeightRequest = 40;
        }
    }
}

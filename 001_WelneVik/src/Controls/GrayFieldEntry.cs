/*
 * An Entry with a light gray background, black size-18 text and a 40-unit height request.
 */
using Xamarin.Forms;

namespace WelneVik.Controls
{
    public class GrayFieldEntry : Entry
    {
        public GrayFieldEntry()
        {
            BackgroundColor = Color.FromHex("DDDDDD");
            TextColor = Color.Black;
            FontSize = 18;
            HeightRequest = 40;
        }
    }
}

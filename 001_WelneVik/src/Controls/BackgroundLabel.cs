/*
 * A Label that sets its font size to 18 when constructed.
 */
using Xamarin.Forms;

namespace WelneVik.Controls
{
    class BackgroundLabel : Label
    {

        public BackgroundLabel()
        {
            FontSize = 18;
        }
    }
}

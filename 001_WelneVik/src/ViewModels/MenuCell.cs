/*
 * Image cell for the menu list whose text is drawn white.
 */
using Xamarin.Forms;

namespace WelneVik.ViewModels
{
    public class MenuCell : ImageCell
    {   
        public MenuCell()
        {
            TextColor = Color.FromHex("FFFFFF");
        }
    }
}

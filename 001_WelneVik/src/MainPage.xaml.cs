/*
 * Code-behind for a content page whose constructor just loads its XAML layout.
 */
using Xamarin.Forms;

namespace WelneVik
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}

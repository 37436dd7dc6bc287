/*
 * Shows a lockout page whose bindings read the message string passed in, which becomes the page's
 * entire binding context.
 */
using WelneVik.Library;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockoutPage : ContentPage
    {
        public LockoutPage(string message)
        {
            InitializeComponent();

            this.BindingContext = message;
        }
    }
}

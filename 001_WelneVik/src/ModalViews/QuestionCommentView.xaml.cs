/*
 * Xamarin.Forms content view compiled from XAML; its constructor only loads the markup through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.ModalViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionCommentView : ContentView
    {
        public QuestionCommentView()
        {
            InitializeComponent();
        }
    }
}

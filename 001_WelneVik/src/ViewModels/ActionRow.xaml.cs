/*
 * Shows a row of text, a title and an image; tapping it opens a modal editor for the row's item,
 * with the root-cause page for a root_cause and the actions page for an action, each given the
 * row's question. When built as an overview, taps do nothing.
 */
using WelneVik.Library.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.ViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionRow : ContentView
    {
        bool is_overview = false;
        object Item = null;
        question Question = null;
        public ActionRow(string Text, string Title, string Image, object item, question Q, bool IsOverview = false)
        {
            // This must run first, because it creates the text, title and image elements that the
            // next lines set.
            InitializeComponent();
            text.Text = Text;
            title.Text = Title;
            image.Source = Image;
            Item = item;
            Question = Q;
            is_overview = IsOverview;
        }

        private void OnTapped(object sender, System.EventArgs e)
        {
            if (!is_overview)
            {
                // An item of any other type, or a null item, matches neither branch, so the tap
                // opens nothing.
                if (Item is root_cause)
                    Navigation.PushModalAsync(new ModalViews.QuestionRootCause(Question, (root_cause)Item));
                else if (Item is action)
                    Navigation.PushModalAsync(new ModalViews.QuestionActions(Question, (action)Item));

            }
        }
    }
}

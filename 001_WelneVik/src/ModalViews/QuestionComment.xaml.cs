/*
 * Shows a modal page for adding, editing or deleting the comment on a question's answer. The page
 * binds to the question and reads and writes its QuestionAnswer. Saving requires a non-empty
 * comment, saves the answer, sends an "update" message and closes the modal. Deleting clears the
 * comment, saves it and closes the modal, and cancelling closes it, each only after the user
 * confirms with "Yes".
 */
using System;
using WelneVik.Library.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.ModalViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionComment : ContentPage
    {
        public question CurrentQuestion;
        public QuestionComment(question Q)
        {
            this.CurrentQuestion = Q;
            InitializeComponent();

            // Bindings resolve against the question itself, so controls reach the comment through
            // QuestionAnswer.Comment.
            this.BindingContext = CurrentQuestion;

            // Delete is offered only when a comment already exists; a null or empty comment hides
            // it.
            if (String.IsNullOrEmpty(CurrentQuestion.QuestionAnswer.Comment))
            {
                delete_action.IsVisible = false;
            }
            else
            {
                delete_action.IsVisible = true;
            }
        }

        private async void CancelTappedAsync(object sender, EventArgs e)
        {
            // Only a "Yes" choice closes the page; "No" or dismissing the sheet keeps it open.
            var action = await DisplayActionSheet("Leaving will lose any unsaved data. Do you want to continue?", "", null, "Yes", "No");

            switch (action)
            {
                case "Yes":
                    await Navigation.PopModalAsync();
                    break;
                default:
                    break;
            }
        }

        private async void DeleteTappedAsync(object sender, EventArgs e)
        {
            var action = await DisplayActionSheet("Are you sure you want to delete the comments?", "", null, "Yes", "No");

            switch (action)
            {
                case "Yes":
                    // The comment is set to an empty string rather than null.
                    CurrentQuestion.QuestionAnswer.Comment = "";
                    CurrentQuestion.QuestionAnswer.Save();
                    await Navigation.PopModalAsync();
                    break;
                default:
                    break;
            }
        }

        private void SaveTapped(object sender, EventArgs e)
        {
            // A null or empty comment stops the save and shows the error label instead.
            if (String.IsNullOrEmpty(CurrentQuestion.QuestionAnswer.Comment))
            {
                ShowErrorMessage("Comments is a required field");
                return;
            }

            CurrentQuestion.QuestionAnswer.Save();

            // Subscribers listening for "update" from a ContentPage are notified; the delete path
            // does not send this message.
            MessagingCenter.Send<ContentPage>(this, "update");

            // The pop is started without being awaited.
            Navigation.PopModalAsync();
        }
        private void ShowErrorMessage(String message)
        {
            error_message.Text = message;
            error_message.IsVisible = true;
        }
    }
}

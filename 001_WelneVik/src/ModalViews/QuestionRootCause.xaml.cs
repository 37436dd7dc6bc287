/*
 * A modal page for creating or editing a single root cause on a question's answer. The constructor
 * loads the configured root-cause options onto the question and sets NewRootCause to either the
 * passed root cause or a new one. It then binds the page to the question. Saving checks the
 * required fields, saves, broadcasts "update" and closes the page, while cancel and delete first
 * ask for confirmation.
 */
using System;
using WelneVik.Library.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelneVik.Library;

namespace WelneVik.ModalViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionRootCause : ContentPage

    {
        /// <summary>
        /// The page's binding context; the root cause being edited lives at
        /// QuestionAnswer.NewRootCause.
        /// </summary>
        public question CurrentQuestion;

        public QuestionRootCause(question Q, root_cause existing = null)
                {
                    InitializeComponent();
                    CurrentQuestion = Q;
                    // Replaces the question's RootCauses with the configured list, so the page
                    // always offers the current configuration.
                    CurrentQuestion.RootCauses = AppSettings.Configuration.RootCause;
                    if (existing != null)
                    {
                        // Delete is offered only when an existing root cause was passed in.
                        delete_action.IsVisible = true;
                        CurrentQuestion.QuestionAnswer.NewRootCause = existing;
                    }
                    else
                    {
                        delete_action.IsVisible = false;
                        CurrentQuestion.QuestionAnswer.NewRootCause = new root_cause();
                        // A new root cause is tied to its answer through the answer's id.
                        CurrentQuestion.QuestionAnswer.NewRootCause.AnsweredQuestionId = CurrentQuestion.QuestionAnswer.id;
                    }

                    BindingContext = CurrentQuestion;
                }

        async void CancelTappedAsync(System.Object sender, System.EventArgs e)
        {
            // Only "Yes" closes the page; choosing "No" or dismissing the sheet leaves it open.
            switch (await DisplayActionSheet("Leaving will lose any unsaved data. Do you want to continue?", "", null, "Yes", "No"))
            {
                case "Yes":
                    await Navigation.PopModalAsync();
                    break;
            }
        }

        async void DeleteTappedAsync(System.Object sender, System.EventArgs e)
        {
            switch (await DisplayActionSheet("Are you sure you want to delete this root cause?", "", null, "Yes", "No"))
            {
                case "Yes":
                    CurrentQuestion.QuestionAnswer.NewRootCause.Delete();
                    await Navigation.PopModalAsync();
                    break;
            }
        }

        void SaveTapped(System.Object sender, System.EventArgs e)
        {
            // Checks run in order and only the first failure is shown; the secondary cause is
            // required only when the chosen primary reports HasSecondary.
            if (String.IsNullOrEmpty(CurrentQuestion.QuestionAnswer.NewRootCause.RootCauseText))
            {
                ShowErrorMessage("Comments is a required field.");
            }
            else if (CurrentQuestion.QuestionAnswer.NewRootCause.RootCausePrimary == 0)
            {
                ShowErrorMessage("Primary Root Cause is a required field.");
            }
            else if (CurrentQuestion.QuestionAnswer.NewRootCause.Primary.HasSecondary && CurrentQuestion.QuestionAnswer.NewRootCause.RootCauseSecondary == 0)
            {
                ShowErrorMessage("Secondary Root Cause is a required field.");
            }
            else
            {
                CurrentQuestion.QuestionAnswer.NewRootCause.Save();
                // The message is sent before closing, so subscribers to "update" can refresh.
                MessagingCenter.Send((ContentPage)this, "update");
                Navigation.PopModalAsync();
            }
        }

        void ShowErrorMessage(string message)
        {
            // Nothing here hides the label again, so a later failure just replaces the text.
            error_message.Text = message;
            error_message.IsVisible = true;
        }
    }
}

/*
 * A modal page for editing one follow-up action attached to a question's answer. The constructor
 * puts either the passed action or a new one, prefilled from the question's defaults, onto the
 * answer's NewAction and binds the page to the question, so every handler works on that shared
 * object. Save validates and persists the action and the answer, sends an "update" message and
 * closes the page. Cancel and delete close the page only after a Yes confirmation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelneVik.Library.Models;

namespace WelneVik.ModalViews
{
[XamlCompilation (XamlCompilationOptions.Compile)]
public partial class QuestionActions : ContentPage
{
    public question CurrentQuestion;
    bool help_up;

    /// <summary>
    /// When existing is given, it is edited in place and the delete button shows; otherwise a fresh
    /// action is created and delete stays hidden.
    /// </summary>
    public QuestionActions (question Q, action existing = null)
	{
		InitializeComponent ();
        CurrentQuestion = Q;

        if (existing != null)
        {
            delete_action.IsVisible = true;
            CurrentQuestion.QuestionAnswer.NewAction = existing;
        }
        else
        {
            delete_action.IsVisible = false;
            CurrentQuestion.QuestionAnswer.NewAction = new action();

            if (!string.IsNullOrEmpty(CurrentQuestion.DefaultAction))
            {
                CurrentQuestion.QuestionAnswer.NewAction.ActionText = CurrentQuestion.DefaultAction;
            }

            if (!string.IsNullOrEmpty(CurrentQuestion.DefaultDeadline))
            {
                CurrentQuestion.QuestionAnswer.NewAction.ActionDueDate = CurrentQuestion.DefaultDeadline;
            }

            // Links a new action to its answer by the answer's id; an existing action keeps
            // whatever link it already has.
            CurrentQuestion.QuestionAnswer.NewAction.AnsweredQuestionId = CurrentQuestion.QuestionAnswer.id;
        }

        // Set only after NewAction is prepared, so bindings read the finished action.
        BindingContext = CurrentQuestion;
    }

    async void CancelTappedAsync(object sender, System.EventArgs e)
    {
        string result;

        // Any choice other than "Yes", including dismissing the sheet, keeps the page open.
        result = await DisplayActionSheet("Leaving will lose any unsaved data. Do you want to continue?", "", null,"Yes", "No");

        if (result == "Yes")
        {
            await Navigation.PopModalAsync(false);
        }
    }

    async void DeleteTappedAsync(object sender, System.EventArgs e)
    {
        string result;

        result = await DisplayActionSheet("Are you sure you want to delete this action?", "", null, "Yes", "No");

        if (result == "Yes")
        {
            // Unlike save, deleting sends no "update" message before closing.
            CurrentQuestion.QuestionAnswer.NewAction.Delete();
            await Navigation.PopModalAsync(false);
        }
    }
        
    void SaveTapped(object sender, System.EventArgs e)
    {
        // When the action is assigned elsewhere, only the answer is saved and the action text is
        // not required.
        if (!CurrentQuestion.QuestionAnswer.ActionAssignedElsewhere)
        {
            if (string.IsNullOrEmpty(CurrentQuestion.QuestionAnswer.NewAction.ActionText))
            {
                ShowErrorMessage("Action is a required field.");
                return;
            }

            CurrentQuestion.QuestionAnswer.NewAction.Save();
            CurrentQuestion.QuestionAnswer.Save();
        }
        else
        {
            CurrentQuestion.QuestionAnswer.Save();
        }

        // Sent before the page closes so that "update" subscribers can refresh.
        MessagingCenter.Send<ContentPage>(this, "update");
        Navigation.PopModalAsync(false);
    }

    async void ActionedHelp(object sender, System.EventArgs e)
    {
        // help_up blocks a second tap from stacking another alert while one is still open.
        if (!help_up)
        {
            help_up = true;
            await DisplayAlert("Information", "You will set the person responsible for this action within TelvoTro after uploading the completed audit.", "OK");
            help_up = false;
        }
    }


    void OnToggled(object sender, ToggledEventArgs e)
    {
        if (e.Value)
        {
            // Switching on clears the model's text and due date and disables both inputs;
            // switching off re-enables them but does not restore the cleared values.
            CurrentQuestion.QuestionAnswer.NewAction.ActionText = "";
            CurrentQuestion.QuestionAnswer.NewAction.ActionDueDate = "";

            date_picker.IsEnabled = false;
            action_editor.IsEnabled = false;
            action_editor.Text = "";
        }
        else
        {
            date_picker.IsEnabled = true;
            action_editor.IsEnabled = true;
        }
    }

    void ShowErrorMessage(string message)
    {
        // Nothing in this page hides the message again once it is shown.
        error_message.Text = message;
        error_message.IsVisible = true;
    }
}
}

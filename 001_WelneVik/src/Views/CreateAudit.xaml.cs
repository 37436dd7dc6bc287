using System;
using WelneVik.Library.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.Views
{
    /// <summary>
    /// A view created in Xaml, this view lets the user enter the title, description and location of a new safety audit.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAudit : ContentPage
    {
        /// <summary>
        /// The description placeholder to use.
        /// </summary>
        public const string DescriptionPlaceholder = "Try to describe the process for the safety audit in as much detail as possible, this stage is optional.";

        /// <summary>
        /// The current audit being created.
        /// </summary>
        public audit CurrentAudit;
        private bool alert_up = false;

        /// <summary>
        /// Create an instance of the CreateAudit view, given the audit instance.
        /// </summary>
        public CreateAudit(audit Audit)
        {
            InitializeComponent();
            CurrentAudit = Audit;
            Title = "Audit Creation";

            // Set template title if the user is using the template title.
            if (string.IsNullOrEmpty(CurrentAudit.AuditTitle) && CurrentAudit.Template.UsingTemplateTitle)
            {
                // Only runs when no title is already set, so a title the user typed earlier and
                // passed back in is never overwritten by the template title.
                CurrentAudit.AuditTitle = CurrentAudit.Template.TemplateTitle;
            }

            // Set the description place holder.
            if (string.IsNullOrEmpty(CurrentAudit.AuditDescription))
            {
                // The placeholder is stored as real description text rather than used as a hint,
                // so it has to be stripped again before saving; the grey colour is what marks it
                // as a placeholder.
                CurrentAudit.AuditDescription = DescriptionPlaceholder;
                description_editor.TextColor = Color.FromHex("#b6b6b6");
            }
            else
            {
                description_editor.TextColor = Color.Black;
            }

            // Create the dashboard button
            ToolbarItems.Add(new ToolbarItem("dashboard", "dashboard", async () =>
            {
                // Only a "Yes" answer navigates; "No", cancelling or dismissing the sheet leaves
                // the page and its unsaved data in place.
                string action = await DisplayActionSheet("Leaving this page now will lose any unsaved data. Do you want to continue?", "", null, "Yes", "No");

                if (action == "Yes")
                {
                    // Push the dashboard page.
                    ((RootPage)Application.Current.MainPage).PushPage(new Dashboard());
                }
            }, ToolbarItemOrder.Default, 0));

            // Set after the title and description are prefilled, so the bound fields show those
            // values when the page first appears.
            BindingContext = CurrentAudit;
        }

        /// <summary>
        /// Called when the user clicks the back button to dashboard.
        /// </summary>
        private void CancelTapped(object sender, EventArgs e)
        {
            // Go back to the dashboard.
            ((RootPage)Application.Current.MainPage).PushPage(new Dashboard());
        }

        /// <summary>
        /// Called when the user clicks the continue button, this saves the audit and opens its first section.
        /// </summary>
        private void ContinueTapped(object sender, EventArgs e)
        {
            // Check if fields are valid.
            if (string.IsNullOrEmpty(CurrentAudit.AuditTitle))
            {
                // Each failed check returns at once, so only one error is shown at a time and the
                // audit is neither saved nor opened.
                ShowErrorMessage("Title is a required field.");
                return;
            }

            // Whitespace-only text passes these checks, since only null or empty values are
            // rejected.
            if (string.IsNullOrEmpty(CurrentAudit.AuditLocation))
            {
                ShowErrorMessage("Location is a required field.");
                return;
            }

            // Clear the description if it's the placeholder value
            if (CurrentAudit.AuditDescription == DescriptionPlaceholder)
            {
                // Compared by exact text, so a description the user edited even slightly is kept
                // as typed.
                CurrentAudit.AuditDescription = "";
            }

            // Set the status to Incomplete.
            CurrentAudit.Status = AuditStatus.Incomplete;
            // Saved after the status is set to Incomplete, so the stored audit already carries
            // that status before the open_audit message is sent and the first section (index 0) is
            // pushed.
            CurrentAudit.Save(false);

            // Open the section page and pass the audit.
            MessagingCenter.Send<ContentPage, audit>(this, "open_audit", CurrentAudit);
            ((RootPage)Application.Current.MainPage).PushPage(new Section(CurrentAudit, 0));
        }

        /// <summary>
        /// Called when the user taps the help icon near the location to give them more explaination about the location functionality.
        /// </summary>
        private async void LocationHelp(object sender, EventArgs e)
        {
            // Guards against repeated taps stacking several copies of the help alert; the flag is
            // cleared only after the alert is dismissed.
            if (!alert_up)
            {
                alert_up = true;
                await DisplayAlert("Information", "Use this box to provide a prompt for where the audit took place. Once uploaded, you will be required to specify the location information using the tiers within TelvoTro, where this information will be displayed.", "OK");
                alert_up = false;
            }
        }

        /// <summary>
        /// Will take the given error message string and display it on the screen in error_message label.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            error_message.IsVisible = true;
            error_message.Text = message;
        }

        /// <summary>
        /// Called when the user taps the description label, this acts as a button for the description editor.
        /// </summary>
        private void DescriptionTapped(object sender, EventArgs e)
        {
            description_editor.Focus();
        }

        /// <summary>
        /// Called when the user taps the location label, this acts as a button for the location entry box.
        /// </summary>
        private void LocationTapped(object sender, EventArgs e)
        {
            loc_entry.Focus();
        }

        /// <summary>
        /// Called when the user taps the title label, this acts as a button for the title entry box.
        /// </summary>
        private void TitleTapped(object sender, EventArgs e)
        {
            title_entry.Focus();
        }
    }
}

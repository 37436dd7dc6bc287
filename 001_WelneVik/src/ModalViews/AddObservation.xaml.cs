/*
 * A modal page for creating or editing one observation, with the observation passed in as its
 * binding context. The constructor picks the new or edit mode from the observation's id. Save
 * checks two required text fields on that same object, then saves it and closes the page. Delete
 * and Cancel each ask for confirmation before acting and closing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelneVik.Library;
using WelneVik.Library.Models;

namespace WelneVik.ModalViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddObservation : ContentPage
    {
        /// <summary>
        /// The constructor stores this, and the Save and Delete handlers act on this same object,
        /// so its values at tap time are what get validated and saved.
        /// </summary>
        observation CurrentObservation;

        public AddObservation(observation obs)
        {
            InitializeComponent();

            CurrentObservation = obs;

            // An id above zero counts as an existing record, which shows delete and the Edit
            // title; an id of 0 or below hides delete.
            if (obs.id > 0)
            {
                delete_action.IsVisible = true;
                title_label.Text = "Edit Observation Details";
            }
            else
            {
                delete_action.IsVisible = false;
                title_label.Text = "New Observation Details";
            }

            BindingContext = CurrentObservation;
        }

        async void CancelTappedAsync(object sender, EventArgs e)
        {
            // Only the exact answer "Yes" closes the page; "No" or dismissing the sheet keeps it
            // open.
            var result = await DisplayActionSheet("Leaving will lose any unsaved data. Do you want to continue?", "", null, "Yes", "No");

            if (result == "Yes")
            {
                await Navigation.PopModalAsync();
            }
        }

        async void DeleteTappedAsync(object sender, EventArgs e)
        {
            var result = await DisplayActionSheet("Are you sure you want to delete this observation?", "", null, "Yes", "No");

            if (result == "Yes")
            {
                CurrentObservation.Delete();

                await Navigation.PopModalAsync();
            }
        }

        void SaveTapped(object sender, EventArgs e)
        {
            //Validate
            if (String.IsNullOrEmpty(CurrentObservation.ObservationText))
            {
                ShowErrorMessage("Observation is a required field.");
                return;
            }

            if (String.IsNullOrEmpty(CurrentObservation.ObservationRequirement))
            {
                ShowErrorMessage("Requirement is a required field.");
                return;
            }

            //Save the observation
            CurrentObservation.Save();

            // The pop is not awaited, so the handler returns before the navigation finishes.
            Navigation.PopModalAsync();
        }

        void ShowErrorMessage(String message)
        {
            error_message.Text = message;
            error_message.IsVisible = true;
        }
    }
}

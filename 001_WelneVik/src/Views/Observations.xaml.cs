/*
 * Shows the extra observations recorded for one audit. The constructor binds the audit to a view
 * model, loads its observations and adds toolbar items to create an observation or open the
 * dashboard. Each appearance reloads the list and sends "show_obs", and each disappearance sends
 * "hide_obs". Taps and selections open the AddObservation modal, while the other handlers swap
 * pages through the root page.
 */
using System;
using WelneVik.Library.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Observations : ContentPage
    {
        public ObservationViewModel model = new ObservationViewModel();

        public Observations(audit audit)
        {
            Title = "Additional Observations";
            InitializeComponent();
            model.CurrentAudit = audit;
            model.CurrentAudit.LoadObs();
            ToolbarItems.Add(new ToolbarItem("Add Observation", null, async () =>
            {
                // A new observation only needs the current audit's id to link it back to this
                // audit.
                observation observation = new observation
                {
                    AuditId = model.CurrentAudit.id
                };
                await Navigation.PushModalAsync(new ModalViews.AddObservation(observation));
            }));
            ToolbarItems.Add(new ToolbarItem("dashboard", "dashboard", async () =>
            {
                ((RootPage)Application.Current.MainPage).PushPage(new Dashboard());
            }));
            BindingContext = model;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send<ContentPage>(this, "hide_obs");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The list is reloaded on every appearance, so it shows changes made while the page
            // was hidden.
            model.RefreshList();
            MessagingCenter.Send<ContentPage>(this, "show_obs");
        }

        void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting the selection to null fires this handler again with a null item, and this
            // check skips that second call.
            if (e.SelectedItem != null)
            {
                Navigation.PushModalAsync(new ModalViews.AddObservation(model.CurrentObservation));
                // Clearing the selection lets the same row be chosen again later.
                model.CurrentObservation = null;
            }
        }

        /// <summary>
        /// Count - 1 is the last section of the template, so this goes back to the section before
        /// the observations.
        /// </summary>
        private void PreviousSection(object sender, EventArgs e)
        {
            ((RootPage)Application.Current.MainPage).PushPage(new Section(model.CurrentAudit, model.CurrentAudit.Template.Sections.Count - 1));
        }

        private void SaveAudit(object sender, EventArgs e)
        {
            ((RootPage)Application.Current.MainPage).PushPage(new Overview(model.CurrentAudit));
        }

        private async void Tapped(object sender, EventArgs e)
        {
            observation observation = new observation
            {
                AuditId = model.CurrentAudit.id
            };
            await Navigation.PushModalAsync(new ModalViews.AddObservation(observation));
        }
    }
}

/*
 * Side menu page for a Xamarin.Forms master-detail app. Each tap handler builds a page, mostly
 * around Master.CurrentAudit, and hands it to the root page through PushPage, InsertPage or
 * PushModalPage. A MenuViewModel bound as BindingContext holds the ShowCurrent, ShowObs and
 * ShowOverview flags. ClearAuditNav resets these flags and the section buttons, and CreateAuditNav
 * rebuilds them for the current audit. The "hide_obs" and "show_obs" messages, sent by any
 * ContentPage, toggle obs_btn. MasterPage must be set before any handler runs.
 */
using System;
using WelneVik.Controls;
using WelneVik.Library;
using WelneVik.Library.Models;
using WelneVik.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : ContentPage
    {
        /// <summary>
        /// A null MasterPage gives a null Master, so the handlers then throw
        /// NullReferenceException. A non-null MasterPage that is not a RootPage throws
        /// InvalidCastException here.
        /// </summary>
        public RootPage Master => (RootPage)MasterPage;
        public MasterDetailPage MasterPage;

        public MenuViewModel model = new MenuViewModel();

        public Menu()
        {
            InitializeComponent();
            Title = "Menu";
            Icon = "burger_menu";
            
            model.ShowCurrent = false;
            model.ShowObs = false;
            model.ShowOverview = false;
            BindingContext = model;

            MessagingCenter.Subscribe<ContentPage>(this, "hide_obs", (s) =>
            {
                obs_btn.IsVisible = false;
            });

            MessagingCenter.Subscribe<ContentPage>(this, "show_obs", (s) =>
            {
                obs_btn.IsVisible = true;
            });
        }

        void OverviewTapped(object sender, EventArgs e)
        {
            Master.PushPage(new Overview(Master.CurrentAudit));
        }

        void OnDashboardTapped(object sender, EventArgs e)
        {
            Master.PushPage(new Dashboard());
        }

        void OnCarryOutTapped(object sender, EventArgs e)
        {
            // With an audit already open, its creation page is inserted. Without one, the user
            // picks a template first.
            if(Master.CurrentAudit != null)
            {
                Master.InsertPage(new CreateAudit(Master.CurrentAudit));
            }
            else
            {
                Master.PushPage(new Templates());
            }
        }

        void OnTemplatesTapped(object sender, EventArgs e)
        {
            Master.PushPage(new Templates());
        }

        void AuditCreationTapped(object sender, EventArgs e)
        {
            Master.InsertPage(new CreateAudit(Master.CurrentAudit));
        }

        void ObservationsTapped(object sender, EventArgs e)
        {
            Master.InsertPage(new Observations(Master.CurrentAudit));
        }

        void AddObservation(object sender, EventArgs e)
        {
            observation obs = new observation();
            // Master.CurrentAudit must be non-null here, because its id is read without a check.
            obs.AuditId = Master.CurrentAudit.id;
            Master.PushModalPage(new ModalViews.AddObservation(obs));
        }

        async void OnLogoutTapped(object sender, EventArgs e)
        {
            // Only "Yes" logs out. "No" and any other result fall through, and the user stays
            // signed in.
            var action = await DisplayActionSheet("Are you sure you want to log out?", "", null, "Yes", "No");
            switch(action)
            {
                case "Yes":
                    AppSettings.Settings.ClearPersonalData();
                    // Replacing MainPage discards the whole master-detail navigation, including
                    // this menu.
                    Application.Current.MainPage = new LoginUsername();
                    break;
                case "No":
                    break;
            }
         
        }
    
        public void ClearAuditNav()
        {
            section_menu.Children.Clear();
            audit_menu.IsVisible = false;

            model.ShowCurrent = false;
            model.ShowObs = false;
            model.ShowOverview = false;
        }

        /// <summary>
        /// Master.CurrentAudit must be non-null. Clearing section_menu first keeps repeated calls
        /// from duplicating buttons. ShowObs and ShowOverview are only ever raised here, so call
        /// ClearAuditNav first if they must drop.
        /// </summary>
        public void CreateAuditNav()
        {
            audit_menu.IsVisible = true;
            model.ShowCurrent = true;
            section_menu.Children.Clear();

            int count = 0;

            if(Master.CurrentAudit.Template != null)
            {
                if(Master.CurrentAudit.Status != AuditStatus.NotStarted)
                {
                    foreach (section section in Master.CurrentAudit.Template.Sections)
                    {
                        MenuButton btn = new MenuButton();
                        btn.Text = section.SectionTitle;
                        // Index is the section's zero-based position in Sections, so the third
                        // section gets 2. SectionTapped passes that value to the Section page.
                        btn.Index = count;
                        btn.Margin = new Thickness(20, 0, 0, 0);
                        btn.Clicked += SectionTapped;

                        section_menu.Children.Add(btn);
                        // The two 2-unit BoxViews under each button draw a divider.
                        section_menu.Children.Add(new BoxView() { BackgroundColor = Color.FromHex("#af0800"), HeightRequest = 2 });
                        section_menu.Children.Add(new BoxView() { BackgroundColor = Color.FromHex("#ea3d39"), HeightRequest = 2 });

                        count += 1;
                    }
                    model.ShowObs = true;
                }

                // An Unsubmitted audit also shows its section and observation entries, since its
                // status is not NotStarted.
                if (Master.CurrentAudit.Status == AuditStatus.Unsubmitted)
                {                  
                    model.ShowOverview = true;
                }
            }          
        }

        void SectionTapped(object sender, EventArgs e)
        {
            // The cast holds because this handler is attached only to the MenuButtons created in
            // CreateAuditNav.
            MenuButton btn = (MenuButton)sender;
            Master.InsertPage(new Section(Master.CurrentAudit, btn.Index));
        }
    }
}

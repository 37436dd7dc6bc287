/*
 * Confirms an upload by binding the given reference as the page's context. Both buttons replace
 * the root page's detail with a new dashboard in a red-barred navigation page, and the web button
 * also opens a site in the device browser.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Uploaded : ContentPage
    {
        RootPage Master;

        public Uploaded(string reference, RootPage master)
        {
            this.Title = "Successfully Uploaded";
            this.Master = master;
            InitializeComponent();
            // The bare reference string becomes the binding context, so the XAML binds to the
            // string itself.
            this.BindingContext = reference;
        }

        /// <summary>
        /// Dashboards the clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void DashboardClicked(object sender, EventArgs e)
        {
            Master.Detail = new NavigationPage(new Dashboard()) { BarBackgroundColor = Color.FromHex("#c00c00"), BarTextColor = Color.White };
        }

        void WebClicked(object sender, EventArgs e)
        {
            // The detail is swapped to the dashboard before the browser is opened.
            this.Master.Detail = new NavigationPage(new Dashboard()) { BarBackgroundColor = Color.FromHex("#c00c00"), BarTextColor = Color.White };
            Device.OpenUri(new Uri("https://www.auditportal.example/"));
        }
    }
}

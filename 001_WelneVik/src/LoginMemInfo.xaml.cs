/*
 * Asks the user the memorable-information question held in the saved settings and checks the typed
 * answer through UserManager.CheckMemInfo. On success it marks the settings as logged in, saves
 * them and replaces the main page with LoginSetPin. The view model is the binding context, so
 * setting its IsLoading and ErrorMessage drives what the page shows.
 */
using static WelneVik.Library.AppSettings;
using WelneVik.Library.Helpers;
using WelneVik.Library.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginMemInfo : ContentPage
    {
        public LoginMemInfoViewModel model = new LoginMemInfoViewModel();

        public LoginMemInfo()
        {
            InitializeComponent();

            model.MemQuestion = Settings.memInfoQuestion;
            model.IsLoading = false;
            model.ButtonVisible = true;

            BindingContext = model;
           
        }

        private async void OnSubmitClick(System.Object sender, EventArgs e)
        {
            model.ErrorMessage = "";
            // The empty-answer check below clears IsLoading itself before returning, since it
            // skips the reset at the end.
            model.IsLoading = true;

            if (string.IsNullOrEmpty(model.MemInfo))
            {
                model.ErrorMessage = "You must enter an answer.";
                model.IsLoading = false;
                return;
            }

            // Only SUCCESS and NOCONNECTION get their own handling; any other status shows the
            // server's data as the error text, so data must not be null then.
            MResult loginResult = await UserManager.CheckMemInfo(model.MemInfo);
            switch (loginResult.status)
            {
                case MResultStatus.SUCCESS:
                    {
                        // The flag is set before Save so that it is stored before the page
                        // changes.
                        Settings.logged_in = true;
                     
                        Settings.Save();
                        App.Current.MainPage = new LoginSetPin();
                        break;
                    }
                default:
                    if (loginResult.status == MResultStatus.NOCONNECTION)
                    {
                        model.ErrorMessage = "Connection Error";
                    }
                    else
                    {
                        model.ErrorMessage = loginResult.data.ToString();
                    }
                    break;
            }

            // This also runs after success, on the model of a page that is no longer shown.
            model.IsLoading = false;
        }
    }
}

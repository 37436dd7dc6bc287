/*
 * Runs the first login step: the user enters a username, which is checked with device info, and
 * success replaces the app's main page with the password step. The constructor wipes stored
 * personal data and binds the view model. The submit handler shows loading during the check and
 * reports failures through ErrorMessage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelneVik.Library.Models;
using WelneVik.Library.Helpers;
using static WelneVik.Library.AppSettings;

namespace WelneVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginUsername : ContentPage
    {
        public LoginUserNameViewModel model = new LoginUserNameViewModel();

        public LoginUsername()
        {
            InitializeComponent();
            UserName.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);

            // Stored personal data is cleared each time this page is constructed.
            Settings.ClearPersonalData();

            model.ButtonVisible = true;
            model.IsLoading = false;
            BindingContext = model;
        }

        private async void OnSubmitClick(System.Object sender, System.EventArgs e)
        {
            model.IsLoading = true;
            model.ErrorMessage = "";

            if (string.IsNullOrEmpty(model.Username))
            {
                model.ErrorMessage = "You must enter a username.";
                // Loading is reset before the early return so the page does not stay in its busy
                // state.
                model.IsLoading = false;
                return;
            }


      var deviceInfo = DependencyService.Get<IDeviceInfo>().GetDeviceInfo();
      MResult result = await UserManager.CheckUsernameAsync(UserName.Text, deviceInfo);

      switch (result.status)
      {
        case MResultStatus.SUCCESS:
          // Assigning MainPage replaces the page rather than pushing onto a navigation stack.
          Application.Current.MainPage = new LoginPassword();
          break;
        case MResultStatus.NOCONNECTION:
          model.ErrorMessage = "Connection Error";
          break;
        case MResultStatus.ERROR:
        // ERROR and any unlisted status both show the result's data as the message.
        default:
          model.ErrorMessage = result.data.ToString();
          break;
      }
      model.IsLoading = false;
    }
    }
}

/*
 * Collects a password, checks it asynchronously through UserManager, and on success swaps the
 * app's main page for LoginMemInfo. The page binds to a LoginPasswordViewModel whose flags and
 * message drive the view, and the submit handler sets IsLoading while it works.
 */
using WelneVik.Library.Helpers;
using WelneVik.Library.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPassword : ContentPage
	{
		public LoginPasswordViewModel model = new LoginPasswordViewModel();
		
		public LoginPassword()
		{
			InitializeComponent();
			model.ButtonVisible = true;
			model.IsLoading = false;
				
			BindingContext = model;
		}

		async void OnSubmitClick(object sender, EventArgs e)
		{
			model.IsLoading = true;
			// Clears any earlier message so a previous failure's text does not linger during a
			// retry.
			model.ErrorMessage = "";
			if (string.IsNullOrEmpty(model.Password))
			{
				model.ErrorMessage = "You need to enter a password.";
				model.IsLoading = false;
				return;
			}
            MResult res = await UserManager.CheckPasswordAsync(model.Password);
            switch(res.status)
            {
                case MResultStatus.SUCCESS:
                    // Replaces the main page rather than pushing one, so this page is not left
                    // beneath it.
                    Application.Current.MainPage = new LoginMemInfo();
                    break;
                case MResultStatus.NOCONNECTION:
                    model.ErrorMessage = "Connection Error";
                    break;
                default:
                    // Any status other than SUCCESS or NOCONNECTION shows res.data as text, so
                    // it must be non-null.
                    model.ErrorMessage = res.data.ToString();
                    break;
            }
            // Runs after every branch, including success, so the loading flag is reset once the
            // check has returned.
            model.IsLoading = false;
        }
        #region Lifecycle
        protected override void OnAppearing()
		{
		}		

        #endregion
    }
}

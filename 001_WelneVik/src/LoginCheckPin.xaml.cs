/*
 * Locks the app behind a four-digit PIN. Four boxes pass focus along as each is filled, and
 * filling the last box submits. Submitting checks that there are exactly four digits and compares
 * them with the stored PIN, then either opens the main page or counts a failure. The failure count
 * lives in the shared settings and is saved on each change, so the constructor and the submit
 * handler both read it to set the attempts label. Too many failures, or confirming log-out, clears
 * personal data and returns to username login.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginCheckPin : ContentPage
	{
		public LoginCheckPin()
		{
			InitializeComponent();
            
            Welcome.Text = "ACCOUNT: " + Library.AppSettings.Settings.userName;
            copy_right_text.Text = "Copyright (c) " + DateTime.Now.Year + " - Callero Ltd";
            
            ClearPin();

            // Failed attempts are stored, so closing the app does not give fresh tries.
            if (Library.AppSettings.Settings.pin_attempts > 0)
                Attempts.IsVisible = true;
            if (Library.AppSettings.Settings.pin_attempts > 1)
                Attempts.Text = "1 Attempt left";
		}

		async void OnSubmitClick(object sender, EventArgs e)
		{
            NetworkConnectivity.Text = "CHECKING PIN";

            Pin4.Unfocus();
            int a = 0;
            // NumberStyles.None accepts only digits, so signs, spaces, letters or four empty boxes
            // fail here. The parsed value in a is not used, because the digits are converted again
            // below.
            if (int.TryParse(Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out a) == false)
            {
                // something went wrong :(
                ClearPin();
                NetworkConnectivity.Text = "Invalid Character";
            }
            else
            {
                //good
                if (Pin1.Text.Length + Pin2.Text.Length + Pin3.Text.Length + Pin4.Text.Length != 4)
                {
                    // Parsing alone allows any number of digits, such as 12 or 12345, so the
                    // combined length must be exactly four.
                    ClearPin();
                    NetworkConnectivity.Text = "Invalid Length";
                }
                else
                {
                    // The comparison is by integer value, so leading zeros drop out: boxes 0, 1,
                    // 2, 3 give 123, which must equal pin_no.
                    if (Library.AppSettings.Settings.pin_no == Convert.ToInt32(Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text))
                    {
                        // correct pin entered
                        Library.AppSettings.Settings.pin_attempts = 0;
                        Library.AppSettings.Settings.Save();
                        Xamarin.Forms.Application.Current.MainPage = new RootPage();
                    }
                    else
                    {
                        // With no saved user name, a wrong PIN is not counted and the user is sent
                        // to username login instead.
                        if (Library.AppSettings.Settings.userName == "")
                        {
                            // no account details entered, send to login screen
                            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginUsername());
                        }
                        else
                        {
                            NetworkConnectivity.Text = "Incorrect Pin Entered";
                            // Saving straight after the increment keeps the count across restarts,
                            // which the constructor's label setup depends on.
                            Library.AppSettings.Settings.pin_attempts++;
                            Library.AppSettings.Settings.Save();

                            ClearPin();
                            if (Attempts.IsVisible == false)
                            {
                                Attempts.IsVisible = true;
                            }
                            else
                            {
                                // The Attempts label starts hidden with "2 Attempts left", so the
                                // first wrong PIN only reveals it, the second changes it to this
                                // text, and the third lands here. That gives three tries in all;
                                // the constructor sets the label from the stored count.
                                if (Attempts.Text == "1 Attempt left")
                                {
                                    // Awaiting the alert holds back the data wipe and page change
                                    // until the user dismisses it.
                                    await DisplayAlert("", "You have made too many failed PIN attempts. You must log in again.", "OK");

                                    // delete records, send to login page
                                    Library.AppSettings.Settings.ClearPersonalData();
                                    Xamarin.Forms.Application.Current.MainPage = new LoginUsername();
                                }
                                else
                                {
                                    Attempts.Text = "1 Attempt left";
                                }
                            }
                        }
                    }
                }
            }
		}

        private void ClearPin()
        {
            Pin1.Text = "";
            Pin2.Text = "";
            Pin3.Text = "";
            Pin4.Text = "";
            Pin1.Focus();
        }

        async void OnNotYouClick(object sender, EventArgs e)
        {
            // The cancel text is empty and no destructive button is given, so the choices offered
            // are Yes and No.
            string action = await DisplayActionSheet(
            "This will log the current user out. Do you want to continue?",
            "",
            null,
            "Yes",
            "No");

            // Anything other than Yes, including No or a dismissed sheet, leaves the user signed
            // in.
            switch (action)
            {
                case "Yes":
                    // delete records, send to login page
                    Library.AppSettings.Settings.ClearPersonalData();
                    Xamarin.Forms.Application.Current.MainPage = new LoginUsername();
                    break;
                default:
                    break;
            }
        }

        protected override void OnAppearing()
        {
        }
        
        void OnPin1EntryChanged(object sender, EventArgs e)
        {
            // The empty check stops focus from jumping ahead when ClearPin or the focus handler
            // blanks this box.
            if (Pin1.Text != "")
            {
                Pin2.Focus();
            }
        }
        void OnPin2EntryChanged(object sender, EventArgs e)
        {
            if (Pin2.Text != "")
            {
                Pin3.Focus();
            }
        }
        void OnPin3EntryChanged(object sender, EventArgs e)
        {
            if (Pin3.Text != "")
            {
                Pin4.Focus();
            }
        }
        void OnPin4EntryChanged(object sender, EventArgs e)
        {
            // Submission starts here without being awaited. The empty check keeps ClearPin's
            // blanking of Pin4 from submitting a second time.
            if (Pin4.Text != "")
            {
                Pin4.Unfocus();
                OnSubmitClick(sender, e);
            }
        }

        void OnPin1EntryFocused(object sender, EventArgs e)
        {
            // Emptying a box on focus means that returning to it replaces its digit rather than
            // adding to it, and the next keystroke moves focus on.
            Pin1.Text = "";
        }
        void OnPin2EntryFocused(object sender, EventArgs e)
        {
            Pin2.Text = "";
        }
        void OnPin3EntryFocused(object sender, EventArgs e)
        {
            Pin3.Text = "";
        }
        void OnPin4EntryFocused(object sender, EventArgs e)
        {
            Pin4.Text = "";
        }
    }
}

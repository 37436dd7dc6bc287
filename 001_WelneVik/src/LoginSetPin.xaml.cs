/*
 * Runs a two-step PIN setup from four single-character entry fields. The first valid submit stores
 * the digits in ProposedPin and switches the prompt label to the confirm text, so the label and
 * ProposedPin together hold the page's stage. A matching second submit saves the PIN to
 * AppSettings and replaces the app's main page with RootPage. A mismatch or a failed save returns
 * to the create stage with empty fields.
 */
using WelneVik.Library;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginSetPin : ContentPage
    {

        /// <summary>
        /// Zero means nothing is proposed yet. Leading zeros are lost in the int, so "0123" is held
        /// as 123.
        /// </summary>
        int ProposedPin { get; set; }
        
        public LoginSetPin()
        {
            InitializeComponent();
            this.ProposedPin = 0;
            copy_right_text.Text = $"Copyright (c) { System.DateTime.Now.Year } - Callero Ltd";

        }

        async void OnSubmitClick(object sender, System.EventArgs e)
        {
            NetworkConnectivity.Text = "";
            int i;

            //Check numbers only
            if (!int.TryParse(Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out i))
            {
                // NumberStyles.None rejects signs, spaces and separators. All-empty fields also
                // fail to parse, so they get this message and never reach the length check.
                ClearPin();
                NetworkConnectivity.Text = "NUMBERS ONLY";

            }

            //Check length
            else if ((Pin1.Text ?? "").Length + (Pin2.Text ?? "").Length + 
                     (Pin3.Text ?? "").Length + (Pin4.Text ?? "").Length != 4)
            {
                // Only the combined length is checked, so fields holding "12", "3", "4" and ""
                // pass as the four digits 1234.
                ClearPin();
                NetworkConnectivity.Text = "INVALID LENGTH";

            }

            //First time in - create pin
            else if (ProposedPin == 0 && PinLabel.Text == "Create a 4 digit PIN")
            {


                // For example, "0","1","2","3" becomes 123. The confirm branch parses the same
                // way, so the comparison still matches.
                ProposedPin = System.Convert.ToInt32(Pin1.Text + Pin2.Text +
                                        Pin3.Text + Pin4.Text);
                PinLabel.Text = "Confirm your 4 digit PIN";
                ClearPin();


            }

            //Second time - pin confirmation
            else if (PinLabel.Text == "Confirm your 4 digit PIN" && 
                     ProposedPin == System.Convert.ToInt32(Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text))
            {
                NetworkConnectivity.Text = "SAVING PIN";
                try
                {
                    // If saving throws, the catch below restarts from the create stage instead of
                    // navigating.
                    AppSettings.Settings.pin_no = System.Convert.ToInt32(Pin1.Text + Pin2.Text +
                                        Pin3.Text + Pin4.Text);
                    AppSettings.Settings.Save();
                    // Navigate to the root page
                    Application.Current.MainPage = new RootPage();

                }

                catch (System.Exception)
                {
                    NetworkConnectivity.Text = "ERROR - Please Retry";
                    this.ProposedPin = 0;
                    PinLabel.Text = "Create a 4 digit PIN";
                    ClearPin();
                }
            }

            //Second time - pin confirmation failure
            else if (PinLabel.Text == "Confirm your 4 digit PIN" &&
                     ProposedPin != System.Convert.ToInt32(Pin1.Text + Pin2.Text + Pin3.Text + Pin4.Text))

            {                ProposedPin = 0;
                // Resetting both the label and ProposedPin sends the next submit back through the
                // create branch.
                PinLabel.Text = "Create a 4 digit PIN";
                NetworkConnectivity.Text = "PIN's don't match, please retry.";
                ClearPin();               

            }

        }

        void ClearPin()
        {
            // Setting "" does not move focus, because the change handlers only advance on
            // non-empty text.
            Pin1.Text = "";
            Pin2.Text = "";
            Pin3.Text = "";
            Pin4.Text = "";
            Pin1.Focus();

        }

        protected override void OnAppearing()
        {
            // Focusing Pin1 on appearing also clears it through OnPin1EntryFocused.
            Pin1.Focus();

        }

        //Causes fields to tab on entry
        void OnPin1EntryChanged(object sender, System.EventArgs e)
        {
            // Each filled field passes focus to the next one, giving automatic advance while
            // typing.
            if (Pin1.Text != "")
            {
                this.Pin2.Focus();
            }
        }

        void OnPin2EntryChanged(object sender, System.EventArgs e)
        {
            if (Pin2.Text != "")
            {
                this.Pin3.Focus();
            }
        }

        void OnPin3EntryChanged(object sender, System.EventArgs e)
        {
            if (Pin3.Text != "")
            {
                this.Pin4.Focus();
            }
        }

        void OnPin4EntryChanged(object sender, System.EventArgs e)
        {
            if (Pin4.Text != "")
            {
                // The last field gives up focus rather than moving on, leaving the user to submit.
                this.Pin4.Unfocus();
            }
        }

        //Resets fields when tabbed to
        void OnPin1EntryFocused(object sender, System.EventArgs e)
        {
            // Clearing on focus means returning to a field replaces its digit instead of appending
            // to it.
            Pin1.Text = "";
        }

        void OnPin2EntryFocused(object sender, System.EventArgs e)
        {
            Pin2.Text = "";
        }

        void OnPin3EntryFocused(object sender, System.EventArgs e)
        {
            Pin3.Text = "";
        }

        void OnPin4EntryFocused(object sender, System.EventArgs e)
        {
            Pin4.Text = "";
        }

    }
}

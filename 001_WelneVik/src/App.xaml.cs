/*
 * Shows MainPage at construction, then on start opens or creates an "SQL" folder in local storage,
 * loads settings from its database file, runs the database upgrade check and swaps in a login
 * page: username entry when not logged in, PIN setup when no PIN is stored, otherwise a PIN check.
 */
using Xamarin.Forms.Xaml;
using WelneVik.Library;
using PCLStorage;

namespace WelneVik
{
	public partial class App : Xamarin.Forms.Application
	{
		public App ()
		{
			InitializeComponent();

			MainPage = new MainPage();
		}

        protected override async void OnStart()
        {
            // Handle when your app starts
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync("SQL", CreationCollisionOption.OpenIfExists);

            AppSettings.LoadSettings(folder.Path + "/database.sql");

            AppSettings.CheckDatabaseUpgrades();

            if (AppSettings.Settings.logged_in == false)
            {
                MainPage = new LoginUsername();
            }
            else if (AppSettings.Settings.pin_no == 0)
            {
                // A stored PIN of zero counts as no PIN set, so the user is sent to create one.
                MainPage = new LoginSetPin();
            }
            else
            {
                MainPage = new LoginCheckPin();
            }
        }

        protected override void OnSleep ()
		{
            // Handle when your app sleeps
        }

		protected override void OnResume ()
		{
            // Handle when your app resumes
        }
	}
}

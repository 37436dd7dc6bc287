/*
 * Walks the sign-in steps from user name through password and memorable information to PIN setup,
 * then covers PIN unlock, settings sync, lockout and session expiry. Support.StartService and
 * StopService control the service the app calls. Support.StartApp(false) relaunches the app with
 * its stored data, which leads to the PIN pages. Errors are read from the NetworkConnectivity
 * label with Support.WaitText. The stored app_settings row shows what each step saved.
 */
using System.Linq;
using System.Text.Json.Nodes;
using WelneVik.FormsHost;
using WelneVik.Library;
using WelneVik.Library.Helpers;
using WelneVik.Library.Models;
using WelneVik.Views;
using Xunit;

namespace WelneVik.Tests
{
    /// <summary>Sign in, PIN, settings sync.</summary>
    public class SignInTests
    {
        [Fact]
        public void UserNameStepChecksTheNameWithTheService()
        {
            Support.StartService();
            Support.StartApp();
            Support.Page<LoginUsername>();
            // An empty user name is refused on the device, before any call to the service.
            Driver.Click("loginButton");
            Support.WaitText("NetworkConnectivity", "You must enter a username.");

            Driver.Type("UserName", "nobody");
            Driver.Click("loginButton");
            Support.WaitText("NetworkConnectivity", "No user found with that username or email address");

            // With the service stopped, a valid name gives Connection Error.
            Support.StopService();
            Driver.Type("UserName", "alice");
            Driver.Click("loginButton");
            Support.WaitText("NetworkConnectivity", "Connection Error");

            Support.StartService();
            // An email address is accepted, and the short user name is what gets stored, along
            // with the account and a new device guid.
            Driver.Type("UserName", "alice@acme.example");
            Driver.Click("loginButton");
            Support.Page<LoginPassword>();
            var settings = Host.Run(() => AppSettings.Database.Table<app_settings>().First());
            Assert.Equal("ACME", settings.accountId);
            Assert.Equal("alice", settings.userName);
            Assert.NotEmpty(settings.userDeviceGuid);
        }

        [Fact]
        public void PasswordAndMemorableInformationStepsSignIn()
        {
            Support.StartService();
            Support.StartApp();
            Support.Page<LoginUsername>();
            Driver.Type("UserName", "alice");
            Driver.Click("loginButton");
            Support.Page<LoginPassword>();
            Driver.Click("PasswordButton");
            Support.WaitText("NetworkConnectivity", "You need to enter a password.");
            Driver.Type("Password", "wrong");
            Driver.Click("PasswordButton");
            Support.WaitText("NetworkConnectivity", "Password incorrect");
            Driver.Type("Password", "secret1");
            Driver.Click("PasswordButton");

            Support.Page<LoginMemInfo>();
            Assert.Equal("What is your favourite colour?", Support.Text("question"));
            Driver.Type("Answer", "red");
            Driver.Click("PasswordButton");
            Support.WaitText("NetworkConnectivity", "Memorable Info Incorrect");
            // A wrong memorable answer leaves logged_in false. It is stored as true only after the
            // right answer.
            Assert.False(Host.Run(() => AppSettings.Settings.logged_in));
            Driver.Type("Answer", "Blue");
            Driver.Click("PasswordButton");
            Support.Page<LoginSetPin>();
            Assert.True(Host.Run(() => AppSettings.Database.Table<app_settings>().First().logged_in));
        }

        [Fact]
        public void SetPinRefusesBadPinsAndStoresAConfirmedOne()
        {
            Support.StartService();
            Support.StartApp();
            Support.Page<LoginUsername>();
            // The name is checked directly and logged_in is set, so the relaunch skips the
            // password steps and lands on PIN setup.
            UserManager.CheckUsernameAsync("alice", new device_info { brand = "x", model = "tablet" }).Wait();
            Host.Run(() => { AppSettings.Settings.logged_in = true; AppSettings.Settings.Save(); });
            Support.StartApp(false);
            Support.Page<LoginSetPin>();
            // A letter gives NUMBERS ONLY, and two digits give INVALID LENGTH.
            Support.TypePin("12a4");
            Driver.Click("loginButton");
            Support.WaitText("NetworkConnectivity", "NUMBERS ONLY");
            Driver.Type("Pin1", "1");
            Driver.Type("Pin2", "2");
            Driver.Click("loginButton");
            Support.WaitText("NetworkConnectivity", "INVALID LENGTH");
            Support.TypePin("1234");
            Driver.Click("loginButton");
            // A valid PIN asks for confirmation. A mismatch returns to the Create step.
            Support.WaitText("PinLabel", "Confirm your 4 digit PIN");
            Support.TypePin("4321");
            Driver.Click("loginButton");
            Support.WaitText("NetworkConnectivity", "PIN's don't match, please retry.");
            Assert.Equal("Create a 4 digit PIN", Support.Text("PinLabel"));
            Support.TypePin("1234");
            Driver.Click("loginButton");
            Support.TypePin("1234");
            Driver.Click("loginButton");
            Host.WaitFor(() => Host.App.MainPage is RootPage, "RootPage");
            // The confirmed PIN is stored as the number 1234.
            Assert.Equal(1234, Host.Run(() => AppSettings.Database.Table<app_settings>().First().pin_no));
        }

        [Fact]
        public void CheckPinUnlocksAndThreeMissesOrLogOutSignOut()
        {
            Support.SignIn();
            Support.StartApp(false);
            Support.Page<LoginCheckPin>();
            Support.TypePin("1234");
            Host.WaitFor(() => Host.App.MainPage is RootPage, "RootPage");

            Support.StartApp(false);
            Support.Page<LoginCheckPin>();
            // One wrong PIN shows the attempts label, and a relaunch keeps the count.
            Support.TypePin("1111");
            Host.WaitFor(() => Driver.Find<Xamarin.Forms.Label>("Attempts").IsVisible, "attempts shown");
            // A relaunch keeps the count of failed attempts.
            Support.StartApp(false);
            Support.Page<LoginCheckPin>();
            Host.WaitFor(() => Driver.Find<Xamarin.Forms.Label>("Attempts").IsVisible, "attempts still shown");
            // The second miss leaves one attempt. The third signs out, clearing the user name and
            // logged_in.
            Support.TypePin("2222");
            Support.WaitText("Attempts", "1 Attempt left");
            Support.StartApp(false);
            Support.Page<LoginCheckPin>();
            Support.TypePin("3333");
            Support.Page<LoginUsername>();
            Assert.Equal("", Host.Run(() => AppSettings.Settings.userName));
            Assert.False(Host.Run(() => AppSettings.Settings.logged_in));

            Support.SignIn();
            Support.StartApp(false);
            Support.Page<LoginCheckPin>();
            // Log out asks first. No keeps the PIN page, and Yes signs out and clears the account
            // id.
            Host.Answers.Enqueue("No");
            Driver.Click("SubmitButton");
            Support.WaitForDialogAnswered("No");
            Assert.IsType<LoginCheckPin>(Host.Shown);
            Host.Answers.Enqueue("Yes");
            Driver.Click("SubmitButton");
            Support.Page<LoginUsername>();
            Assert.Equal("", Host.Run(() => AppSettings.Settings.accountId));
        }

        [Fact]
        public void SettingsSyncStoresTheConfigurationAndShowsItsMessageOnce()
        {
            // The count is taken before sign-in so the welcome dialog raised during sign-in is
            // found.
            var before = Support.DialogCount;
            Support.SignIn();
            Support.Page<Dashboard>();
            Host.WaitForDialog("Welcome to the new audit app", before);
            // Message is cleared once shown, which is why the welcome dialog isn't raised again.
            Host.WaitFor(() => AppSettings.Configuration?.AccountId == "ACME" && AppSettings.Configuration.Message == "", "configuration saved");
            var stored = Host.Run(() =>
            {
                var s = AppSettings.Database.Table<settings>().Single();
                // LoadSettings fills the root causes, standards and priorities stored under the
                // settings row.
                s.LoadSettings();
                return s;
            });
            Assert.Equal(new[] { "Equipment", "Training" }, stored.RootCause.Select(r => r.RootCauseTitle).OrderBy(t => t));
            Assert.Equal(2, stored.RootCause.Single(r => r.RootCauseTitle == "Training").RootCauseSecondary.Count);
            Assert.Equal(2, stored.Standards.Count);
            Assert.Equal(2, stored.Priorities.Count);

            // Appearing again replaces the configuration, and the message is not shown twice.
            var after = Support.DialogCount;
            Support.StartApp(false);
            Support.TypePin("1234");
            Support.Page<Dashboard>();
            // Two root causes and one settings row after a second sync show the configuration was
            // replaced, not added again.
            Host.WaitFor(() => AppSettings.Database.Table<root_cause_primary>().Count() == 2, "one configuration's root causes");
            Assert.Equal(1, Host.Run(() => AppSettings.Database.Table<settings>().Count()));
            Assert.DoesNotContain(Host.Dialogs.Skip(after), d => d.Contains("Welcome"));
        }

        [Fact]
        public void LockedOutAccountShowsTheLockoutPage()
        {
            // Signs in as a second user whose account is locked, which ends on the lockout page
            // with its message.
            Support.SignIn("bob", "secret2", "Leeds");
            var page = Support.Page<LockoutPage>();
            Assert.Equal("This account is locked. Please contact your administrator.", Host.Run(() => page.BindingContext));
        }

        [Fact]
        public void ExpiredSessionSendsTheUserBackToSignIn()
        {
            Support.SignIn();
            Support.Page<Dashboard>();
            var before = Support.DialogCount;
            // After a restart with false, unlocking with the PIN raises Session Expired, returns
            // to sign-in and clears the device guid.
            Support.StartService(false);
            Support.StartApp(false);
            Support.TypePin("1234");
            Host.WaitForDialog("Session Expired", before);
            Support.Page<LoginUsername>();
            Assert.Equal("", Host.Run(() => AppSettings.Settings.userDeviceGuid));
        }
    }
}

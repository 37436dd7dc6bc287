/*
 * Checks how start-up picks the first page and upgrades an older database. Prepare writes settings
 * into the database in a new storage folder and then closes it. StartApp(false) then starts the
 * app on that same folder, because Storage is already set. The second test builds an old-schema
 * database by hand, starts the app, and reads the upgraded values back.
 */
using System.IO;
using System.Linq;
using SQLite;
using WelneVik.FormsHost;
using WelneVik.Library;
using WelneVik.Library.Models;
using Xunit;

namespace WelneVik.Tests
{
    /// <summary>The start picks the first page from the stored settings.</summary>
    public class StartTests
    {
        static void Prepare(bool loggedIn, int pin)
        {
            Support.Storage = Directory.CreateTempSubdirectory("welnevik-app").FullName;
            Directory.CreateDirectory(Path.GetDirectoryName(Support.DatabasePath));
            AppSettings.LoadSettings(Support.DatabasePath);
            AppSettings.Settings.userName = "alice";
            AppSettings.Settings.logged_in = loggedIn;
            AppSettings.Settings.pin_no = pin;
            AppSettings.Settings.Save();
            // The connection is closed before the app starts and opens the same file.
            AppSettings.Database.Close();
        }

        [Fact]
        public void StartShowsTheLoginStepThatTheStoredSettingsCallFor()
        {
            // A first start on empty storage creates the database and asks for the user name.
            Support.StartApp();
            Support.Page<LoginUsername>();
            Assert.True(File.Exists(Support.DatabasePath));

            // When logged in, PIN 0 leads to LoginSetPin, while the nonzero 4321 leads to
            // LoginCheckPin.
            Prepare(true, 0);
            Support.StartApp(false);
            Support.Page<LoginSetPin>();

            Prepare(true, 4321);
            Support.StartApp(false);
            Support.Page<LoginCheckPin>();
            Assert.Equal("ACCOUNT: alice", Support.Text("Welcome"));
        }

        [Fact]
        public void AnOlderDatabaseGetsTheNewColumnsWithTheirDefaults()
        {
            Support.Storage = Directory.CreateTempSubdirectory("welnevik-app").FullName;
            Directory.CreateDirectory(Path.GetDirectoryName(Support.DatabasePath));
            using (var db = new SQLiteConnection(Support.DatabasePath))
            {
                // Each old table has only some of its columns and one row, so the app must add the
                // rest when it starts.
                db.Execute("CREATE TABLE settings (id integer primary key autoincrement, AccountId varchar, AllowUnansweredQuestions varchar, DisplayAverageScore varchar)");
                db.Execute("INSERT INTO settings (AccountId, AllowUnansweredQuestions, DisplayAverageScore) VALUES ('', 'N', 'N')");
                db.Execute("CREATE TABLE audit (id integer primary key autoincrement, AuditTitle varchar)");
                db.Execute("INSERT INTO audit (AuditTitle) VALUES ('old')");
                db.Execute("CREATE TABLE attachment (id integer primary key autoincrement, Url varchar)");
                db.Execute("INSERT INTO attachment (Url) VALUES ('old.jpg')");
            }

            Support.StartApp(false);
            Support.Page<LoginUsername>();

            var config = Host.Run(() => AppSettings.Configuration);
            Assert.Equal("", config.Lockout);
            Assert.False(config.IsLockout);
            Assert.Equal("", config.Message);
            var old = Host.Run(() => AppSettings.Database.Table<audit>().First());
            Assert.Equal("", old.AuditRef);
            // SQLite's quote() gives 0 for integer 0 but NULL or '0' for null or text, so the
            // added column must hold integer 0.
            Assert.Equal("0", Host.Run(() => AppSettings.Database.ExecuteScalar<string>("SELECT quote(Uploaded) FROM attachment")));
        }
    }
}

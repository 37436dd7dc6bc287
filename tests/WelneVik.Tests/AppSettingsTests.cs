/*
 * Checks that AppSettings.LoadSettings on a new database file in a fresh temp folder creates the
 * tables with a single settings row, and that loading the same file again after closing keeps that
 * one row with its id and saved user name. The assembly attribute runs the tests one at a time,
 * since they all share the static AppSettings database.
 */
using System.IO;
using WelneVik.Library;
using WelneVik.Library.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelneVik.Tests
{
    public class AppSettingsTests
    {
        [Fact]
        public void LoadSettingsMakesTheTablesAndOneSettingsRowAndFindsItAgain()
        {
            var dir = Directory.CreateTempSubdirectory("welnevik").FullName;
            var path = Path.Combine(dir, "database.sql");

            Assert.True(AppSettings.LoadSettings(path));
            Assert.Equal(1, AppSettings.Database.Table<app_settings>().Count());
            Assert.NotEmpty(AppSettings.Database.GetTableInfo("audit"));
            AppSettings.Settings.userName = "kept";
            AppSettings.Settings.Save();
            var id = AppSettings.Settings.id;
            AppSettings.Database.Close();

            AppSettings.LoadSettings(path);
            Assert.Equal(1, AppSettings.Database.Table<app_settings>().Count());
            Assert.Equal(id, AppSettings.Settings.id);
            Assert.Equal("kept", AppSettings.Settings.userName);
        }
    }
}

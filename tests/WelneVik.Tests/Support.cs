using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using WelneVik.FormsHost;
using WelneVik.Library;
using WelneVik.Library.Helpers;
using Xamarin.Forms;

namespace WelneVik.Tests
{
    /// <summary>
    /// Starts the stub audit service and the app through the host stand-in, as a person would.
    /// </summary>
    public static class Support
    {
        static WebApplication service;
        public static string DataFile, OutDir, Storage;

        /// <summary>A new service (every issued key forgotten) over a fresh copy of the data file.</summary>
        public static void StartService(bool freshData = true)
        {
            StopService();
            if (freshData || DataFile == null)
            {
                var dir = Directory.CreateTempSubdirectory("welnevik-api").FullName;
                DataFile = Path.Combine(dir, "data.json");
                OutDir = Path.Combine(dir, "out");
                File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), DataFile);
            }
            service = AuditApi.Program.Build("http://127.0.0.1:0", DataFile, OutDir);
            service.StartAsync().Wait();
            Host.Init();
            Api.Url = service.Urls.First() + "/auditapi/";
        }

        public static void StopService()
        {
            service?.StopAsync().Wait();
            service = null;
        }

        public static void EditData(Action<JsonObject> edit)
        {
            var data = JsonNode.Parse(File.ReadAllText(DataFile)).AsObject();
            edit(data);
            File.WriteAllText(DataFile, data.ToJsonString());
        }

        /// <summary>Starts the app on new local storage, or again on the same.</summary>
        public static void StartApp(bool freshStorage = true)
        {
            if (freshStorage || Storage == null)
                Storage = Directory.CreateTempSubdirectory("welnevik-app").FullName;
            Environment.SetEnvironmentVariable("WELNEVIK_LOCAL_STORAGE", Storage);
            // The app that ran before finishes what it was doing; then, as in a new process,
            // nothing is synced yet.
            Idle();
            Host.Answers.Clear();
            AppSettings.DashboardLastCheck = DateTime.MinValue;
            AppSettings.TemplatesLastCheck = DateTime.MinValue;
            Host.Init();
            Host.Start();
        }

        /// <summary>Waits until the main thread has had nothing to do for a while.</summary>
        public static void Idle()
        {
            for (int idle = 0; idle < 5; idle = Host.Pending == 0 ? idle + 1 : 0)
                System.Threading.Thread.Sleep(40);
        }

        public static string DatabasePath => Path.Combine(Storage, "SQL", "database.sql");

        public static T Page<T>() where T : Page => Host.WaitForPage<T>();

        public static string Text(string name) => Host.Run(() => Driver.Find<Label>(name).Text);

        public static void WaitText(string name, string text) => Host.WaitFor(() => Driver.Find<Label>(name).Text == text, name + " = " + text);

        public static void TypePin(string pin)
        {
            for (int i = 0; i < 4; i++)
                Driver.Type("Pin" + (i + 1), pin.Substring(i, 1));
        }

        /// <summary>Signs in through the login pages with a new service and storage, and sets PIN 1234.</summary>
        public static RootPage SignIn(string user = "alice", string password = "secret1", string memInfo = "blue", Action<JsonObject> edit = null)
        {
            StartService();
            if (edit != null)
                EditData(edit);
            StartApp();
            Page<LoginUsername>();
            Driver.Type("UserName", user);
            Driver.Click("loginButton");
            Page<LoginPassword>();
            Driver.Type("Password", password);
            Driver.Click("PasswordButton");
            Page<LoginMemInfo>();
            Driver.Type("Answer", memInfo);
            Driver.Click("PasswordButton");
            Page<LoginSetPin>();
            TypePin("1234");
            Driver.Click("loginButton");
            TypePin("1234");
            Driver.Click("loginButton");
            Host.WaitFor(() => Host.App.MainPage is RootPage, "RootPage");
            // The account's settings arrive before the person goes on.
            Host.WaitFor(() => AppSettings.Configuration != null, "settings synced");
            return Host.Run(() => (RootPage)Host.App.MainPage);
        }

        public static void WaitForDialogAnswered(string answer) => Host.WaitFor(() => Host.Answers.IsEmpty, "answer " + answer);

        public static int DialogCount => Host.Run(() => { lock (Host.Dialogs) return Host.Dialogs.Count; });
    }
}

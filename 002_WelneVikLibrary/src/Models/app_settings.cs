/*
 * Persists the signed-in user's account, identity, login state and PIN data as the single row that
 * AppSettings loads on start-up.
 */
using System;
using WelneVik.Library.Models;
using SQLite;

namespace WelneVik.Library.Models
{
    public class app_settings : base_database_model
    {
        public int database_version { get; set; }
        /// <summary>
        /// Used by AppSettings to select the matching settings row.
        /// </summary>
        public String accountId { get; set; }
        public String memInfoQuestion { get; set; }
        public String ssoUser { get; set; }
        /// <summary>
        /// Read by AppSettings.AuthAuthorizationKey, which returns the zero GUID string when this
        /// is empty.
        /// </summary>
        public String userDeviceGuid { get; set; }

        public String firstName { get; set; }
        public String lastName { get; set; }
        public String emailAddress { get; set; }
        public String userName { get; set; }


        public bool logged_in { get; set; }

        public String app_version { get; set; }

        public int pin_no { get; set; }

        public int pin_attempts { get; set; }

        public app_settings()
        {
            this.database_version = 0;
            this.accountId = "";
            this.memInfoQuestion = "";
            this.ssoUser = "";
            this.userDeviceGuid = "";

            this.firstName = "";
            this.lastName = "";
            this.emailAddress = "";
            this.userName = "";

            this.logged_in = false;

            this.pin_no = 0;
            this.pin_attempts = 0;
        }

        /// <summary>
        /// Blanks the account and identity fields, logs out and resets pin_attempts, then saves at
        /// once; database_version, app_version and pin_no are kept.
        /// </summary>
        public void ClearPersonalData()
        {
            this.accountId = "";
            this.memInfoQuestion = "";
            this.ssoUser = "";
            this.userDeviceGuid = "";

            this.firstName = "";
            this.lastName = "";
            this.emailAddress = "";
            this.userName = "";

            this.logged_in = false;
            this.pin_attempts = 0;

            this.Save();
        }
    }
}

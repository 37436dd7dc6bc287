/*
 * Opens the SQLite database, brings older tables up to the current columns, creates any missing
 * tables, and then loads the single app_settings row and its account's settings row into static
 * properties that the rest of the library reads. LoadSettings must run before anything uses
 * Database, Settings or AuthAuthorizationKey, since all three start null. CheckDatabaseUpgrades
 * only alters tables that already exist, so a new database gets its columns straight from
 * CreateTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneVik.Library.Models;
using SQLite;

namespace WelneVik.Library
{
    public static class AppSettings
    {
        public static SQLiteConnection Database;

        public static app_settings Settings { get; set; } = null;

        public static settings Configuration { get; set; } = null;

        /// <summary>
        /// Gives the stored device GUID, or the constant zero GUID string when none is stored;
        /// Settings must already be loaded, as the getter reads it without a null check.
        /// </summary>
        public static string AuthAuthorizationKey
        {
            get
            {
                if (String.IsNullOrEmpty(Settings.userDeviceGuid))
                    return "00000000-0000-0000-0000-000000000000";

                return Settings.userDeviceGuid;
            }
        }

        public static bool LoadSettings(string database_path)
        {
            Database = new SQLiteConnection(database_path, true);
            // Before CreateTable, whose own migration would add these columns without defaults.
            CheckDatabaseUpgrades();

            // CreateTable makes each table when it is absent; the flags ask sqlite-net to treat an
            // Id-named property as an auto-incrementing primary key.
            Database.CreateTable<app_settings>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<settings>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<standard>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);

            Database.CreateTable<template>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<section>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<score>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);

            Database.CreateTable<root_cause_primary>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<root_cause_secondary>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<root_cause>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);

            Database.CreateTable<question>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<priority>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<planned_audit>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<observation>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<audit>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<attachment>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<answered_question>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<answer>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            Database.CreateTable<action>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);

            Database.CreateTable<account_template_link>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);

            // Only the first app_settings row is used; a fresh database has none, so a default row
            // is created and saved with an empty accountId.
            Settings = Database.Table<app_settings>().FirstOrDefault();

            if (Settings == null)
            {
                Settings = new app_settings();
                Settings.Save();
            }

            // Matched on the account id; with no match, such as an empty accountId, Configuration
            // stays null and its LoadSettings is skipped.
            Configuration = Database.Table<settings>().Where(e => e.AccountId == Settings.accountId).FirstOrDefault();

            if (Configuration != null)
            {
                Configuration.LoadSettings();
            }

            // Always true; failures surface as exceptions, not as false.
            return true;
        }

        public static void CheckDatabaseUpgrades()
        {
            List<SQLiteConnection.ColumnInfo> tableInformation = null;

            tableInformation = Database.GetTableInfo("settings");

            if (tableInformation != null)
            {
                // A table that does not exist yet reports no columns, so a count of zero skips the
                // upgrade and CreateTable later builds it complete.
                if (tableInformation.Count > 0)
                {
                    // Only Lockout is checked, yet Message is added with it, so the two columns
                    // are one upgrade step and a table holding just one of them is left alone.
                    if (tableInformation.Where(e => e.Name == "Lockout")
                        .FirstOrDefault() == null)
                    {
                        Database.Execute("ALTER TABLE settings ADD COLUMN 'Lockout' VARCHAR DEFAULT('');");

                        Database.Execute("ALTER TABLE settings ADD COLUMN 'Message' VARCHAR DEFAULT('');");
                    }
                }
            }
            
            tableInformation = Database.GetTableInfo("audit");

            if (tableInformation != null)
            {
                if (tableInformation.Count > 0)
                {
                    // AuditRef stands for the pair; AttachmentCount is added with it, and
                    // DEFAULT(0) fills existing rows.
                    if (tableInformation.Where(e => e.Name == "AuditRef")
                        .FirstOrDefault() == null)
                    {
                        Database.Execute("ALTER TABLE audit ADD COLUMN 'AuditRef' VARCHAR DEFAULT('');");
                        Database.Execute("ALTER TABLE audit ADD COLUMN 'AttachmentCount' INT DEFAULT(0);");
                    }
                }
            }

            tableInformation = Database.GetTableInfo("attachment");

            if (tableInformation != null)
            {
                if (tableInformation.Count > 0)
                {
                    if (tableInformation.Where(e => e.Name == "Uploaded")
                        .FirstOrDefault() == null)
                    {
                        Database.Execute("ALTER TABLE attachment ADD COLUMN 'Uploaded' INT DEFAULT(0);");
                    }
                }
            }
        }

        /// <summary>
        /// Both start at DateTime.MinValue, earlier than any real time, and live only in memory, so
        /// they reset each time the process starts.
        /// </summary>
        public static DateTime DashboardLastCheck = DateTime.MinValue;

        public static DateTime TemplatesLastCheck = DateTime.MinValue;

        public static bool DEV = true;
        
    }
}

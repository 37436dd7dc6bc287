/*
 * Holds a configuration row that owns root causes, standards and priorities, linked to its own id
 * through configurationId. Y/N text columns are exposed as boolean properties. Save writes this
 * row before its children so they can copy its id, and Delete reloads the children from the
 * database before removing them and then itself.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WelneVik.Library.Models {
    public class settings : base_database_model {
        public string AllowUnansweredQuestions { get; set; }
        public string DisplayAverageScore { get; set; }
        /// <summary>
        /// AccountId, Message and Lockout get no defaults and start as null.
        /// </summary>
        public string AccountId { get; set; }
        public string Message { get; set; }
        public string Lockout { get; set; }

        [Ignore]
        public bool IsLockout {
            get {
                // A missing (null) Lockout counts as not locked.
                return ((Lockout ?? "").ToUpper() == "Y");
            }
        }

        [Ignore]
        public List<root_cause_primary> RootCause { get; set; }
        [Ignore]
        public List<standard> Standards { get; set; }
        [Ignore]
        public List<priority> Priorities { get; set; }

        [Ignore]
        public bool AllowUnanswered {
            get {
                // Compared after upper-casing, so both y and Y count; the constructor default is
                // N.
                return AllowUnansweredQuestions.ToUpper() == "Y";
            }
        }
        [Ignore]
        public bool DisplayScore {
            get {
                // Always true, with no stored column behind it.
                return true;
            }
        }

        [Ignore]
        public bool DisplayAverageScoreInstead {
            get {
                // Same Y/N rule as AllowUnanswered, defaulting to N.
                return DisplayAverageScore.ToUpper() == "Y";
            }
        }

        public settings() {
            AllowUnansweredQuestions = "N";
            DisplayAverageScore = "N";
            RootCause = new List<root_cause_primary>();
            Standards = new List<standard>();
            Priorities = new List<priority>();
        }

        public new void Delete() {

            // Reloads the child lists from the database, so rows saved earlier are removed even
            // when the in-memory lists were replaced.
            LoadSettings();

            if (this.RootCause != null) {
                foreach (root_cause_primary newrc in this.RootCause) {
                    // Secondaries are deleted before their primary; standards, priorities and
                    // finally this row follow.
                    foreach (root_cause_secondary c in newrc.RootCauseSecondary) {
                        c.Delete();
                    }
                    newrc.Delete();
                }
            }

            if (Standards != null) {
                foreach (standard newstandard in Standards) {
                    newstandard.Delete();
                }
            }

            if (Priorities != null) {
                foreach (priority newpriority in Priorities) {
                    newpriority.Delete();
                }
            }

            base.Delete();
        }

        public new void Save() {
            // The row is saved first so that a new settings row has its generated id before the
            // children copy it into configurationId.
            base.Save();

            if (this.RootCause != null) {
                foreach (root_cause_primary newrc in this.RootCause) {
                    newrc.configurationId = this.id;
                    newrc.Save();
                    if (newrc.RootCauseSecondary != null) {
                        foreach (root_cause_secondary c in newrc.RootCauseSecondary) {
                            // Secondaries are linked by the primary's RootCauseId rather than its
                            // row id, which is the key LoadSettings queries on.
                            c.RootCausePrimaryId = newrc.RootCauseId;
                            c.Save();
                        }
                    }
                }
            }

            if (Standards != null) {
                foreach (standard newstandard in Standards) {
                    newstandard.configurationId = this.id;
                    newstandard.Save();
                }
            }

            if (Priorities != null) {
                foreach (priority newpriority in Priorities) {
                    newpriority.configurationId = this.id;
                    newpriority.Save();
                }
            }
        }

        public void LoadSettings() {

            // Primaries, priorities and standards are selected by configurationId; secondaries are
            // then fetched for each primary by its RootCauseId.
            this.RootCause = new List<root_cause_primary>(AppSettings.Database.Table<root_cause_primary>().Where(e => e.configurationId == this.id));
            foreach(root_cause_primary rc in RootCause) {
                rc.RootCauseSecondary = new List<root_cause_secondary>(AppSettings.Database.Table<root_cause_secondary>().Where(e => e.RootCausePrimaryId == rc.RootCauseId));
            }
            Priorities = new List<priority>(AppSettings.Database.Table<priority>().Where(e => e.configurationId == this.id));
            Standards = new List<standard>(AppSettings.Database.Table<standard>().Where(e => e.configurationId == this.id));
        }
    }
}

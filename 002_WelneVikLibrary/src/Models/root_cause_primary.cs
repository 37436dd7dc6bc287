/*
 * Holds a primary root cause row owned by a settings row through configurationId, carrying its
 * secondary causes in memory. Links to the secondaries use RootCauseId rather than the row id.
 */
using System.Collections.Generic;
using SQLite;

namespace WelneVik.Library.Models {
    public class root_cause_primary : base_database_model {
        public string RootCauseTitle { get; set; }
        public int RootCauseId { get; set; }
        public int configurationId { get; set; }

        [Ignore]
        public bool HasSecondary {
            get {
                // False for a null or empty list; root_cause.ShowSecondary builds on this.
                if (RootCauseSecondary != null && RootCauseSecondary.Count > 0) {
                    return true;
                } else {
                    return false;
                }
                
            }
        }
        [Ignore]
        public List<root_cause_secondary> RootCauseSecondary { get; set; }

        public root_cause_primary() {
            RootCauseTitle = "";
            RootCauseId = 0;
            RootCauseSecondary = new List<root_cause_secondary>();
        }

        /// <summary>
        /// Matches on RootCauseId, not on the row id; null or another type is not equal.
        /// GetHashCode is not overridden.
        /// </summary>
        public override bool Equals(object obj) {
            var item = obj as root_cause_primary;

            return item != null && RootCauseId == item.RootCauseId;
        }

    }
}

/*
 * Holds a secondary root cause row linked to its primary by the primary's RootCauseId, which
 * settings.Save stamps into RootCausePrimaryId. Equality ignores the row id.
 */
using SQLite;

namespace WelneVik.Library.Models {
    public class root_cause_secondary : base_database_model {
        public string RootCauseTitle { get; set; }
        public int RootCauseId { get; set; }
        public int RootCausePrimaryId { get; set; }

        public root_cause_secondary() {
            RootCauseTitle = "";
            RootCauseId = 0;
            RootCausePrimaryId = 0;
        }

        /// <summary>
        /// Matches on RootCauseId; null or another type is not equal.
        /// </summary>
        public override bool Equals(object obj) {
            var item = obj as root_cause_secondary;

            return item != null && RootCauseId == item.RootCauseId;
        }
    }
}

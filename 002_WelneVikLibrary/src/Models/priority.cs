/*
 * Holds a priority row tied to a settings row through configurationId, which settings.Save stamps
 * and LoadSettings queries. Otherwise it is plain data with blank defaults.
 */
using SQLite;

namespace WelneVik.Library.Models {
    public class priority : base_database_model {
        public int PriorityId { get; set; }
        public string PriorityTitle { get; set; }
        public string PriorityColor { get; set; }
        public int Interval { get; set; }
        public string IntervalType { get; set; }
        public int configurationId { get; set; }

        public priority() {
            PriorityId = 0;
            PriorityTitle = "";
            PriorityColor = "";
            Interval = 0;
            IntervalType = "";
            configurationId = 0;
        }
    }
}

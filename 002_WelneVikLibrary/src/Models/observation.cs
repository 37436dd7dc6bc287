/*
 * Holds one observation row tied to an audit through AuditId. The due date is kept as a string;
 * ActionDue converts it to and from DateTime, and FormattedActionDue renders it for display.
 */
using SQLite;
using System;

namespace WelneVik.Library.Models {
    public class observation : base_database_model {
        public string ObservationText { get; set; }
        public string ObservationRequirement { get; set; }
        public string ActionDueDate { get; set; }
        public int ActionPriority { get; set; }
        public int ActionStandard { get; set; }
        public int AuditId { get; set; }

        [Ignore]
        public string FormattedActionDue {
            get {
                if (!string.IsNullOrEmpty(ActionDueDate)) {
                    DateTime a_due;

                    if (DateTime.TryParse(ActionDueDate, out a_due)) {
                        return a_due.ToString("dd/MM/yyyy");
                    }
                }
                // Empty or unparseable dates display as N/A.
                return "N/A";
            }
        }

        [Ignore]
        public DateTime ActionDue { 
            get { 
                DateTime date;
                if (DateTime.TryParse(ActionDueDate, out date)) {
                    return date;
                } else {
                    // An empty or unparseable stored date reads back as the current time, so the
                    // returned value changes from one read to the next.
                    return DateTime.Now;
                }
            } 
            set { 
                ActionDueDate = value.ToString("yyyy-MM-dd'T'HH:mm:ss"); 
            } 
        }

        public observation() {
            ObservationText = "";
            ObservationRequirement = "";
            ActionDueDate = "";
            ActionPriority = 0;
            ActionStandard = 0;
            AuditId = 0;
            // Runs the ActionDue setter, so a new observation's ActionDueDate is the current time
            // rather than the empty string set above.
            ActionDue = DateTime.Now;
        }

    }
}

/*
 * Holds a root cause entry for an answered question and keeps two views of its selection in step:
 * the stored RootCausePrimary and RootCauseSecondary ids, and the in-memory Primary and Secondary
 * objects. Setting the objects updates the ids and raises change notifications for binding;
 * setting the ids alone does not fill the objects.
 */
using SQLite;
using System.ComponentModel;

namespace WelneVik.Library.Models {
    public class root_cause : base_database_model, System.ComponentModel.INotifyPropertyChanged {
        private root_cause_primary _Primary;
        private root_cause_secondary _Secondary;

        public string RootCauseText { get; set; }
        /// <summary>
        /// Holds the selected primary's RootCauseId rather than its row id, or 0 when none is
        /// selected.
        /// </summary>
        public int RootCausePrimary { get; set; }
        public int RootCauseSecondary { get; set; }
        public int AnsweredQuestionId { get; set; }

        [Ignore]
        public bool ShowSecondary {
            get {
                // True only when a primary is selected and it has at least one secondary.
                if (Primary != null) {
                    if (Primary.HasSecondary) {
                        return true;
                    }
                    
                } 
                return false;
            }
        }

        [Ignore]
        public root_cause_primary Primary {
            get {
                return _Primary;
            }
            set {
                // This uses the overridden Equals, which matches on RootCauseId.
                if (_Primary != value) {
                    // Replacing an existing primary clears the secondary, which also raises the
                    // Secondary notification, whereas a first choice made from null keeps any
                    // secondary. For example, switching from primary 3 to 5 sets
                    // RootCauseSecondary to 0 and RootCausePrimary to 5.
                    if (_Primary != null) {
                        this.RootCauseSecondary = 0;
                        this.Secondary = null;
                    }
                    _Primary = value;
                    if (_Primary != null) {
                        this.RootCausePrimary = _Primary.RootCauseId;
                    } else {
                        this.RootCausePrimary = 0;
                    }
                    if (PropertyChanged != null) {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Primary"));
                        // ShowSecondary depends on Primary, so it is announced as well.
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("ShowSecondary"));
                        
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Ignore]
        public root_cause_secondary Secondary {
            get {
                return _Secondary;
            }
            set {
                if (_Secondary != value) {
                    _Secondary = value;
                    if(_Secondary != null) {
                        // Mirrors the chosen secondary's RootCauseId into the stored column, or 0
                        // when cleared.
                        this.RootCauseSecondary = _Secondary.RootCauseId;
                    } else {
                        this.RootCauseSecondary = 0;
                    }
                    if(PropertyChanged != null) {
                        PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Secondary"));
                    }
                }
            }
        }

        public root_cause() {
            RootCauseText = "";
            RootCausePrimary = 0;
            RootCauseSecondary = 0;
            AnsweredQuestionId = 0;
        }
    }
}

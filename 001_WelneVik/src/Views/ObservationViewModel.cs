/*
 * Keeps an audit and a selected observation for a bound view, reloading the audit's observations
 * on demand and setting one of two display flags depending on whether any were found.
 */
using WelneVik.Library.Models;
using System.ComponentModel;

namespace WelneVik.Views
{
    public class ObservationViewModel : INotifyPropertyChanged
    {
        public audit CurrentAudit
        {
            get;
            set;
        }
        /// <summary>
        /// Backing storage for CurrentObservation; it raises no notification itself.
        /// </summary>
        private observation _CurrentObservation
        {
            get;
            set;
        }
        public bool ShowList
        {
            get;
            set;
        }
        public bool ShowNoObs
        {
            get;
            set;
        }
        public observation CurrentObservation
        {
            get { return _CurrentObservation; }
            set
            {
                // An equal value assigned again raises no event.
                if (_CurrentObservation != value)
                {
                    _CurrentObservation = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(CurrentObservation)));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void RefreshList()
        {
            // CurrentAudit must be set before calling.
            CurrentAudit.LoadObs();
            // The two flags always end opposite, e.g. zero observations gives ShowNoObs true,
            // ShowList false.
            if(CurrentAudit.Observations.Count == 0)
            {
                ShowNoObs = true;
                ShowList = false;
            }
            else
            {
                ShowNoObs = false;
                ShowList = true;
            }

            // The flags' plain setters notify nobody, so bound views learn of the change only
            // here.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(CurrentAudit)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ShowNoObs)));
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ShowList)));
            }
        }
    }
}

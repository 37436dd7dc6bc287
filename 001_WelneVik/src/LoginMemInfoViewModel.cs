using System;
using System.ComponentModel;
using WelneVik;
namespace WelneVik
{
    public class LoginMemInfoViewModel : INotifyPropertyChanged
    {
        public string MemInfo { get; set; }
        public string MemQuestion { get; set; }
        /// <summary>
        /// Rebuilt from the clock's year on every read and never announced by an event.
        /// </summary>
        public string CopyRight { get { return "Copyright (c) " + DateTime.Now.Year + " - Contoso Software"; } }
        private string _error_mesage;
        public string ErrorMessage {
            get { return _error_mesage; }
            set
            {
                // An equal value raises no event.
                if (value != _error_mesage)
                {
                    _error_mesage = value;
                    if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("ErrorMessage")); }
                }
            }
        }

        /// <summary>
        /// Has no event of its own; only the IsLoading setter announces its changes.
        /// </summary>
        public bool ButtonVisible { get; set; }
        private bool _IsLoading { get; set; }
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                if ( _IsLoading != value)
                {
                    _IsLoading = value;
                    // Derived here, so assigning ButtonVisible directly can leave it out of step
                    // with IsLoading.
                    ButtonVisible = !_IsLoading;
                    if (PropertyChanged != null) {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsLoading"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ButtonVisible"));
                    }
                }
            }
            
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

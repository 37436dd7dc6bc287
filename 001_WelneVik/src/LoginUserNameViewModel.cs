/*
 * Holds login screen state and raises PropertyChanged so bound views refresh. ErrorMessage and
 * IsLoading notify only when the new value differs. Setting IsLoading also sets ButtonVisible to
 * its opposite and announces both properties.
 */
using System;
using System.ComponentModel;

namespace WelneVik
{
    public class LoginUserNameViewModel : INotifyPropertyChanged
    {
        String _error_mesage;
        public string Username { get;  set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Recomputed on every read from the current year.
        /// </summary>
        public string CopyRight => $"Copyright (c) {DateTime.Now.Year} - Example Software Ltd";
        public string ErrorMessage
        {
            get
            {
                return _error_mesage;
            }
            set
            {
                // An equal value returns without raising an event.
                if (value != this._error_mesage)
                {
                    this._error_mesage = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ErrorMessage"));
                    }
                }
            }
        }

        public bool ButtonVisible { get; set; }
        bool _IsLoading { get; set; }    
        
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                if (this._IsLoading != value)
                {
                    this._IsLoading = value;
                    // A loading value of true gives a ButtonVisible of false, and the reverse.
                    // ButtonVisible's own setter raises nothing, so the second event below is what
                    // tells the view.
                    this.ButtonVisible = !this._IsLoading;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsLoading"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ButtonVisible"));
                    }
                }
            }
        }

    }
}

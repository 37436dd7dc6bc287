using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace WelneVik
{
    public class LoginPasswordViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Password { get; set; }


        /// <summary>
        /// The year is read from the local clock on every get.
        /// </summary>
        public string CopyRight { get { return "Copyright (c) " + DateTime.Now.Year + " - Northwind Software"; } }

        private string _error_mesage;
        public string ErrorMessage
        {
            get { return _error_mesage; }
            set
            {
                if (value != _error_mesage)
                {
                    _error_mesage = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ErrorMessage"));
                    }
                }
            }
        }

        public bool ButtonVisible { get; set;}
        private bool _IsLoading { get; set; }
        public bool IsLoading {
            get { return _IsLoading; }
            set {
                if (_IsLoading != value) {
                    _IsLoading = value;
                    // This is derived, so setting IsLoading to true makes ButtonVisible false. The
                    // ButtonVisible setter never notifies, so bindings see the new value only
                    // through the event raised just below.
                    ButtonVisible = !_IsLoading;
                    if (PropertyChanged != null) {
                        PropertyChanged (this, new PropertyChangedEventArgs ("IsLoading"));
                        PropertyChanged (this, new PropertyChangedEventArgs ("ButtonVisible"));
                    }
                }
            }
        }
    }
}

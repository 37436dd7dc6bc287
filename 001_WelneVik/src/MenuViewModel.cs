/*
 * Holds three boolean flags for data binding, and each setter raises PropertyChanged with its own
 * property name, but only when the new value differs.
 */
using System.ComponentModel;

namespace WelneVik
{
	public class MenuViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		bool _showObs { get; set; }
		bool _showCurrent { get; set; }
		bool _showOverview { get; set; }

		public bool ShowObs
		{
			get { return _showObs; }
			set
			{
				// Setting the same value twice, for example true then true, raises only one
				// notification.
				if (value != _showObs)
				{
					_showObs = value;
					// With no subscribers the event is null, so the check avoids a null reference.
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("ShowObs"));
				}
			}
		}

		public bool ShowOverview
		{
			get { return _showOverview; }
			set
			{
				if (value != _showOverview)
				{
					_showOverview = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("ShowOverview"));
				}
			}
		}

		public bool ShowCurrent
		{
			get { return _showCurrent; }
			set
			{
				if (value != _showCurrent)
				{
					_showCurrent = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("ShowCurrent"));
				}
			}
		}
	}
}

using WelneVik.Library;
using WelneVik.Library.Models;
using Plugin.Media;
using System.ComponentModel;
using Xamarin.Forms;

namespace WelneVik.Views
{
    /// <summary>
    /// Only IsUploading, ViewImage and ImageURL raise PropertyChanged. CurrentAudit and ShowScore
    /// are plain auto-properties, so changing them after binding does not update the screen.
    /// </summary>
    public class OverviewViewModel : INotifyPropertyChanged
    {
        #region Constructor
        /// <summary>
        /// No defaults are set here, so CurrentAudit and ImageURL start as null and every flag
        /// starts as false.
        /// </summary>
        public OverviewViewModel()
        {
        }
        #endregion

        #region Properties

        #region Public
        /// <summary>
        /// The audit currently under review
        /// </summary>
        public audit CurrentAudit { get; set; }


        /// <summary>
        /// Whether the score of the audit should be displayed
        /// </summary>
        public bool ShowScore { get; set; }
        #endregion

        #region Private
        /// <summary>
        /// Whether or not an upload is currently in progress
        /// </summary>
        private bool _IsUploading { get; set; }

        /// <summary>
        /// Whether or not an upload is currently in progress
        /// </summary>
        public bool IsUploading
        {
            get
            {
                return _IsUploading;
            }
            set
            {
                // Equal values return early without raising PropertyChanged, so bindings refresh
                // only on a real change and reassigning the same flag does no redundant work.
                if (_IsUploading != value)
                {
                    _IsUploading = value;
                    // The name passed must match the bound property exactly, or the screen never
                    // hears of the change.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsUploading"));
                }
            }
        }


        /// <summary>
        /// Whether or not the image should be displayed
        /// </summary>
        private bool _ViewImage { get; set; }

        /// <summary>
        ///  Whether or not the image should be displayed
        /// </summary>
        public bool ViewImage
        {
            get
            {
                return _ViewImage;
            }
            set
            {
                if (_ViewImage != value)
                {
                    _ViewImage = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ViewImage"));
                }
            }
        }
        #endregion

        #region public string
        /// <summary>
        /// Holds the URL of an image that needs to be displayed to the user
        /// </summary>
        private string _ImageURL { get; set; }

        /// <summary>
        /// The URL of the image that needs to be displayed
        /// </summary>
        public string ImageURL
        {
            get
            {
                return _ImageURL;
            }
            set
            {
                // String comparison is by value, so assigning an equal address raises nothing.
                // Null counts as a distinct value: setting null after an address, or an address
                // after null, does notify.
                if (value != _ImageURL)
                {
                    _ImageURL = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImageURL"));
                }
            }
        }
        #endregion
        #endregion Properties

        /// <summary>
        /// Allows the view to be notified if any of the properties of this ViewModel have changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

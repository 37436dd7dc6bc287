/*
 * Holds the dashboard's display state: the planned-audit list, the selected audit, status counts,
 * status text, busy flags and circle sizing. Each setter stores its value and then raises
 * PropertyChanged with the property's own name so bound views re-read it. Most setters skip
 * unchanged values, but CircleSize and CircleFont raise on every assignment. The two corner radii
 * have no state of their own; they are computed from the circle size. Setting IsRefreshing or
 * IsDownloading to true also rewrites StatusMessage, so a message set just before that is
 * replaced.
 */
using System.ComponentModel;
using System.Collections.Generic;
using WelneVik.Library.Models;
using WelneVik.Models;

namespace WelneVik.Views
{
    /// <summary>
    /// View Model supporting audits lists.
    /// This class supports the dashboard display and the audits lists stored on this
    /// Xamarin Forms instance.
    /// </summary>
    public class DashboardViewModel : INotifyPropertyChanged
    {
        private bool _showList;
        private bool _showStart;
        /// <summary>
        /// Backing store for SelectedAudit; it is read and written only through that property.
        /// </summary>
        private audit _planned_audit;

        /// <summary>
        /// The event trigger for change notifications to the display
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Main collection of items to be represented
        /// </summary>
        private List<PlannedAuditListItem> _Items { get; set; }

        /// <summary>
        /// The main collection of items to be selected by the user
        /// </summary>
        public List<PlannedAuditListItem> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                // List has no equality overload, so this compares references. Assigning a new list
                // raises the event even if the contents are the same. Adding to or removing from
                // the current list in place raises nothing, so the view only refreshes when a new
                // list is assigned.
                if (value != this._Items)
                {
                    this._Items = value;
                    if (null != this.PropertyChanged)
                    {
                        // The string must match the public property name exactly, or bindings will
                        // not pick up the change.
                        this.PropertyChanged(this, new PropertyChangedEventArgs("Items"));
                    }
                }
            }
        }

        /// <summary>
        /// The size of one of those big circle things we use and abuse for status
        /// </summary>
        private int _CircleSize { get; set; }
        public int CircleSize
        {
            get
            {
                return _CircleSize;
            }
            set
            {
                // There is no equality check here, so every assignment raises all three events,
                // even when the value is unchanged.
                _CircleSize = value;
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("CircleSize"));
                    // OuterCornerRadius and InnerCornerRadius are derived from _CircleSize, so
                    // they are announced here; they have no setters of their own to do it.
                    this.PropertyChanged(this, new PropertyChangedEventArgs("OuterCornerRadius"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("InnerCornerRadius"));
                }
            }
        }

        /// <summary>
        /// Shows the list of items to be selected by the user
        /// </summary>
        public bool ShowList
        {
            get
            {
                return this._showList;
            }
            set
            {
                if (this._showList != value)
                {
                    this._showList = value;
                    if (null != this.PropertyChanged)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("ShowList"));
                    }
                }
            }
        }

        /// <summary>
        /// Shows the start buttons for review.
        /// </summary>
        public bool ShowStart
        {
            get
            {
                return this._showStart;
            }
            set
            {
                if (this._showStart != value)
                {
                    this._showStart = value;
                    if (null != this.PropertyChanged)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("ShowStart"));
                    }
                }
            }
        }

        /// <summary>
        ///  Size of the various fonts used in list circles
        /// </summary>
        private int _CircleFont { get; set; }
        public int CircleFont
        {
            get
            {
                return _CircleFont;
            }
            set
            {
                // Like CircleSize, this raises on every assignment, even when the value is
                // unchanged.
                _CircleFont = value;
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("CircleFont"));
                }
            }
        }

        /// <summary>
        /// Testing corner radius for rounded rectangles
        /// </summary>
        private int _OuterCornerRadius { get; set; }
        public int OuterCornerRadius
        {
            get
            {
                // Zero or negative sizes give a radius of 0 rather than a negative value.
                if (this._CircleSize <= 0)
                {
                    return 0;
                }
                // Integer division truncates, so a size of 75 gives 37 and a size of 100 gives 50.
                return this._CircleSize / 2;
            }
        }

        private int _InnerCornerRadius { get; set; }
        public int InnerCornerRadius
        {
            get
            {
                if (this._CircleSize <= 0)
                {
                    return 0;
                }
                // This is half of the size less 20, truncated toward zero. A size of 100 gives 40,
                // 20 gives 0, and 10 gives (10 - 20) / 2 = -5. Only sizes of zero or below are
                // caught by the check above.
                return (this._CircleSize - 20) / 2;
            }
        }

        private bool _IsRefreshing { get; set; }
        public bool IsRefreshing
        {
            get
            {
                return this._IsRefreshing;
            }
            set
            {
                if (_IsRefreshing != value)
                {
                    _IsRefreshing = value;
                    if (null != this.PropertyChanged)
                    {
                        // The message is only written when a subscriber is attached, and only when
                        // refreshing turns on. Turning refreshing off leaves the last message in
                        // place.
                        if (_IsRefreshing)
                        {
                            // This goes through the StatusMessage setter, so its change event is
                            // raised before the IsRefreshing event.
                            this.StatusMessage = "Refreshing list with server...";
                        }
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsRefreshing"));
                    }
                }
            }
        }

        /// <summary>
        /// IncompleteCount, UnstartedCount, UnsubmittedCount and TemplateCount follow the same
        /// pattern. Each one stores the value and raises only when it differs from the current one.
        /// </summary>
        private int _IncompleteCount { get; set; }
        public int IncompleteCount
        {
            get
            {
                return this._IncompleteCount;
            }
            set
            {
                if (this._IncompleteCount != value)
                {
                    this._IncompleteCount = value;
                    if (null != this.PropertyChanged)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IncompleteCount"));
                    }
                }
            }
        }

        private int _UnstartedCount { get; set; }
        public int UnstartedCount
        {
            get
            {
                return _UnstartedCount;
            }
            set
            {
                if (_UnstartedCount != value)
                {
                    _UnstartedCount = value;
                    if (null != this.PropertyChanged)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("UnstartedCount"));
                    }
                }
            }
        }

        /// <summary>
        /// Assigning the same count again raises nothing, so a view bound here only updates on a
        /// real change.
        /// </summary>
        private int _UnsubmittedCount { get; set; }
        public int UnsubmittedCount
        {
            get
            {
                return this._UnsubmittedCount;
            }
            set
            {
                if (this._UnsubmittedCount != value)
                {
                    this._UnsubmittedCount = value;
                    if (null != this.PropertyChanged)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("UnsubmittedCount"));
                    }
                }
            }
        }

        /// <summary>
        /// The comparison is written as value != field, which has the same effect as the other
        /// count setters.
        /// </summary>
        private int _TemplateCount { get; set; }
        public int TemplateCount
        {
            get
            {
                return _TemplateCount;
            }
            set
            {
                if (value != this._TemplateCount)
                {
                    this._TemplateCount = value;
                    if (null != this.PropertyChanged)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("TemplateCount"));
                    }
                }
            }
        }

        /// <summary>
        /// Audit to be displayed if/when user hits the review planned safety audit button
        /// </summary>
        public audit SelectedAudit
        {
            get
            {
                return this._planned_audit;
            }
            set
            {
                // Assigning the audit that is already selected raises nothing. Assigning null
                // clears the selection and raises the event.
                if (value != this._planned_audit)
                {
                    this._planned_audit = value;
                    if (null != this.PropertyChanged)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedAudit"));
                    }
                }
            }
        }

        /// <summary>
        /// Backing store for the status line. It is also written by the IsRefreshing and
        /// IsDownloading setters.
        /// </summary>
        private string _StatusMessage { get; set; }
        public string StatusMessage
        {
            get
            {
                return this._StatusMessage;
            }
            set
            {
                // String == compares text, so assigning identical text, or null again, raises no
                // event.
                if (this._StatusMessage != value)
                {
                    this._StatusMessage = value;
                    if (null != PropertyChanged)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("StatusMessage"));
                    }
                }
            }
        }

        private bool _IsDownloading { get; set; }
        public bool IsDownloading
        {
            get
            {
                return this._IsDownloading;
            }
            set
            {
                if (this._IsDownloading != value)
                {
                    this._IsDownloading = value;
                    // Unlike IsRefreshing, the message is set here whether or not a subscriber is
                    // attached, and its event fires before IsDownloading's. Turning downloading
                    // off leaves the message unchanged.
                    if (_IsDownloading)
                    {
                        StatusMessage = "Downloading Template.";
                    }
                    if (null != this.PropertyChanged)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsDownloading"));
                    }
                }
            }
        }
    }
}

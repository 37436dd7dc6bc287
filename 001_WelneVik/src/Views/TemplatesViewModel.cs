using WelneVik.Library.Models;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace WelneVik.Views
{
    /// <summary>
    /// View model for page elements on the Templates page.
    /// </summary>
    public class TemplatesViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// Event for when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing element for the OrderAscending property.
        /// </summary>
        bool _OrderAscending { get; set; }

        /// <summary>
        /// Determines whether order is ascending.
        /// </summary>
        /// <value><c>true</c> if order ascending; otherwise, <c>false</c>.</value>
        public bool OrderAscending { 
            get
            {
                return _OrderAscending;
            }
            set
            {
                // Setting the same value does nothing, so the icon keeps its initial null until
                // the first real change; a default of false never yields "z_to_a" on its own.
                if (value != _OrderAscending)
                {
                    _OrderAscending = value;
                    if (_OrderAscending)
                    {
                        // The icon is set before the notification below, so bound views read the
                        // new icon name when the event fires.
                        this.AtoZIcon = "a_to_z";
                    }
                    else
                    {
                        this.AtoZIcon = "z_to_a";
                    }
                    // Only "AtoZIcon" is raised here; OrderAscending itself never raises a change
                    // event, so bindings to it are not refreshed by this setter.
                    if(PropertyChanged!=null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("AtoZIcon"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ato z icon label.
        /// </summary>
        /// <value>The ato z icon.</value>
        public string AtoZIcon { get; set; }

        /// <summary>
        /// Backing member for the Templates property.
        /// </summary>
        /// <value>The templates.</value>
        List<template> _Templates { get; set; }

        /// <summary>
        /// Gets or sets the templates.
        /// </summary>
        /// <value>The templates.</value>
        public List<template> Templates
        {
            get
            {
                return _Templates;
            }
            set
            {
                // This compares list references, not contents: changing items inside the same list
                // raises no event, so a new list must be assigned for the view to update.
                if(_Templates != value)
                {
                    _Templates = value;
                    if(PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("Templates"));
                }
            }
        }


        /// <summary>
        /// Backing member for the SelectedTemplate property.
        /// </summary>
        /// <value>The selected template.</value>
        template _selectedTemplate { get; set; }

        /// <summary>
        /// Gets or sets the selected template.
        /// </summary>
        /// <value>The selected template.</value>
        public template SelectedTemplate
        {
            get
            {
                return _selectedTemplate;
            }
            set
            {
                // Reference comparison; assigning the already selected template raises no event.
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    if (PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedTemplate"));
                }
            }
        }

        /// <summary>
        /// Backing property for the StatusMessage property.
        /// </summary>
        /// <value>The status message.</value>
        string _StatusMessage { get; set; }

        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        /// <value>The status message.</value>
        public string StatusMessage
        {
            get { return _StatusMessage; }
            set
            {
                // Setting the same text again raises no event, so repeating a message does not
                // refresh the view.
                if (_StatusMessage != value)
                {
                    _StatusMessage = value;
                    if (PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("StatusMessage"));
                }
            }
        }

        /// <summary>
        /// Backing field for the IsRefreshing property.
        /// </summary>
        /// <value><c>true</c> if is refreshing; otherwise, <c>false</c>.</value>
        bool _IsRefreshing { get; set; }

        /// <summary>
        /// Gets or sets a value indictating whether the list is currently refreshing with the server.
        /// </summary>
        /// <value><c>true</c> if is refreshing; otherwise, <c>false</c>.</value>
        public bool IsRefreshing {
            get
            {
                return _IsRefreshing;
            }
            set
            {
                if(_IsRefreshing != value)
                {
                    _IsRefreshing = value;
                    // Only the true transition writes a status message; setting false leaves the
                    // last message in place, so callers set their own completion text.
                    if (_IsRefreshing)
                    {
                        // This raises StatusMessage before IsRefreshing, so listeners see the
                        // message change first.
                        this.StatusMessage = "Refreshing list with server.";
                    }
                    if (PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsRefreshing"));
                }
            }
        }

        /// <summary>
        /// Backing field  for the IsDownloading property.
        /// </summary>
        /// <value><c>true</c> if is downloading; otherwise, <c>false</c>.</value>
        bool _IsDownloading { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the application is currently downloading a template.
        /// </summary>
        /// <value><c>true</c> if is downloading; otherwise, <c>false</c>.</value>
        public bool IsDownloading {
            get
            {
                return _IsDownloading;
            }
            set
            {
                if(_IsDownloading != value)
                {
                    _IsDownloading = value;
                    // Refreshing and downloading share StatusMessage; whichever turns on last owns
                    // the text.
                    if (_IsDownloading)
                    {
                        this.StatusMessage = "Downloading Template.";
                    }

                    if (PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("IsDownloading"));
                }
            }
        }



    }
}

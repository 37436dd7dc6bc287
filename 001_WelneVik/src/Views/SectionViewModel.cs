/*
 * Holds one section value in a plain object whose only property callers read and assign freely.
 */
using WelneVik.Library.Helpers;
using WelneVik.Library.Models;
using PCLStorage;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace WelneVik.Views
{
    public class SectionViewModel
    {
        public section Section { get; set; }
    }
}

/*
 * One menu entry: title, icon source, page type to open and a PageType value.
 */
using System;
using Xamarin.Forms;

namespace WelneVik.ViewModels
{
    public class MenuItem 
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }

        public PageType PageType { get; set; }
    }
}

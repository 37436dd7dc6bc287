/*
 * A transparent Button with white size-16 text that carries an integer Index, which callers may
 * set.
 */
using System;
using Xamarin.Forms;

namespace WelneVik.Controls
{
    public class MenuButton : Button
    {
        public int Index { get; set; }
        public MenuButton()
        {
            BackgroundColor = Color.Transparent;
            TextColor = Color.White;
            FontSize = 16;
        }
    }
}

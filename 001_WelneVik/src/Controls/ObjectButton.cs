/*
 * A Button that holds an arbitrary object in a bindable property, so a binding or handler can
 * attach a data item to the button.
 */
using System;
using Xamarin.Forms;

namespace WelneVik.Controls
{
    public class ObjectButton : Button
    {
        /// <summary>
        /// The default value is null, the binding mode is Default, and no change callback is
        /// registered.
        /// </summary>
        public static readonly BindableProperty ObjectProperty = BindableProperty.Create("Object",
                                                                                              typeof(object),
                                                                                              typeof(ObjectButton),
                                                                                              null, BindingMode.Default,
                                                                                              null);

        public ObjectButton()
        {
        }

        public object Object
        {
            get { return GetValue(ObjectProperty); }
            set { SetValue(ObjectProperty, value); }
        }

    }
}

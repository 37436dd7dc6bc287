/*
 * Imitates a placeholder inside an Editor by writing the placeholder string into Text itself. When
 * the control loses focus while empty, it puts the placeholder back and grays the text. When it
 * gains focus while Text still equals the placeholder, it clears the text and restores black. Code
 * that reads Text can therefore get the placeholder string instead of an empty value.
 */
using System;
using Xamarin.Forms;

namespace WelneVik.Controls
{
    class FieldEditor : Editor
    {
        /// <summary>
        /// The default is an empty string, and the change callback fills Text when the control is
        /// still empty.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string),
                                                                                              typeof(FieldEditor),
                                                                                              "", BindingMode.TwoWay,
                                                                                              null,
                                                                                              HandlePlaceholderChanged);

        public FieldEditor()
        {
            FontSize = 18;
            BackgroundColor = Color.White;
            TextColor = Color.Black;

            Focused += OnFocus;
            Unfocused += OnUnfocus;
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        void OnFocus(object sender, EventArgs e)
        {
            // This matches on text rather than color, so text the user typed that happens to equal
            // the placeholder is also cleared.
            if (Text == Placeholder)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Text = "";
                    TextColor = Color.Black;

                    Focus();
                });
            }

            Focus();
        }

        void OnUnfocus(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Text))
            {
                Text = Placeholder;
                // The gray color only marks placeholder content visually; OnFocus decides by
                // comparing Text with Placeholder.
                TextColor = Color.FromHex("#b6b6b6");
            }
        }

        static void HandlePlaceholderChanged(BindableObject bindableObject, object old_object, object new_object)
        {
            // This only fills Text when it is empty, so text already entered is not replaced, and
            // an empty new placeholder leaves Text as it is.
            if (string.IsNullOrEmpty((bindableObject as FieldEditor).Text) && !string.IsNullOrEmpty(new_object.ToString()))
            {
                (bindableObject as FieldEditor).Text = new_object.ToString();
            }
        }

    }
}

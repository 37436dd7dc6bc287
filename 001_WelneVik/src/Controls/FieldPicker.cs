/*
 * A Picker subclass that adds no behavior or styling of its own.
 */
using Xamarin.Forms;

namespace WelneVik.Controls
{
    public class FieldPicker : Picker
    {

        public FieldPicker()
        {
        }
    }
}

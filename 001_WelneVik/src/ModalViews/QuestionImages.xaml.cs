/*
 * Modal page that shows one attachment, bound as its binding context; cancel closes the modal, and
 * delete asks for confirmation, deletes the attachment and then closes.
 */
using System;

using WelneVik.Library.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.ModalViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionImages : ContentPage
    {
        public attachment Attachment;

        public QuestionImages(attachment attach)
        {
            InitializeComponent();

            Attachment = attach;

            BindingContext = Attachment;
        }

        void CancelClick(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        async void DeleteClick(object sender, EventArgs e)
        {
            // The action sheet has an empty cancel label, and only the "Yes" choice deletes;
            // choosing "No" or dismissing the sheet leaves the page open.
            var result = await DisplayActionSheet("Are you sure you want to delete this image?", "", null, "Yes", "No");

            switch (result)
            {
                case "Yes":
                    Attachment.Delete();

                    await Navigation.PopModalAsync();
                    break;
            }
        }
    }
}

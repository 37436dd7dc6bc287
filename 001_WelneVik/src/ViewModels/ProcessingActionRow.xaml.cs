/*
 * Row view for one action or root cause. Tapping it opens a modal editor for that item, together
 * with the question passed in at construction.
 */
using WelneVik.Library.Models;
using WelneVik.ModalViews;
using Xamarin.Forms;
using Plugin.Media.Abstractions;
using WelneVik.Controls;

namespace WelneVik.ViewModels
{
    public partial class ProcessingActionRow : ContentView
    {
        private object Item;
        private question Question;

        public ProcessingActionRow(string Text, string Title, string Image, object item, question Q)
        {
            InitializeComponent();

            text.Text = Text;
            title.Text = Title;
            // The string is used as the image source; ActionRowRepeater passes "actions".
            image.Source = Image;
            Item = item;
            Question = Q;
        }


        /// <summary>
        /// Chooses the modal from the item's runtime type. Any other item type does nothing, and
        /// the push is not awaited.
        /// </summary>
        private void OnTapped(object sender, System.EventArgs e)
        {
            if (Item is root_cause) 
            {
                Navigation.PushModalAsync(new QuestionRootCause(Question, (root_cause)Item));
            }
            else if (Item is action) 
            {
                Navigation.PushModalAsync(new QuestionActions(Question, (action)Item));
            }
        }
    }
}

/*
 * Shows one question and its answer, bound to the question object, and adds a tappable thumbnail
 * for each answer attachment. Tapping a thumbnail broadcasts that attachment under "show_image"
 * through MessagingCenter. A separate handler switches the answer's expanded state.
 */
using WelneVik.Controls;
using WelneVik.Library;
using WelneVik.Library.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.ModalViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionOverview : ContentView
    {
        public question CurrentQuestion;

        public QuestionOverview(question Q, int index)
        {
            InitializeComponent();
            CurrentQuestion = Q;
            BindingContext = Q;

            foreach (var i in CurrentQuestion.QuestionAnswer.Attachments)
            {
                var image = new AttachmentImage
                {
                    Source = i.Thumbnail,
                    Aspect = Aspect.AspectFill,
                    WidthRequest = 150,
                    MinimumWidthRequest = 150,
                    Attachment = i
                };
                
                var showImageGesture = new TapGestureRecognizer();
                // The lambda captures this iteration's attachment, so each thumbnail sends its
                // own. Subscribers must register for a ContentView sender to receive it.
                showImageGesture.Tapped += (s, e) => MessagingCenter.Send<ContentView, attachment>(this, "show_image", i);
                image.GestureRecognizers.Add(showImageGesture);
                images_stack.Children.Add(image);
            }
        }

        /// <summary>
        /// Flips IsExpanded, so true becomes false and false becomes true; anything bound to that
        /// flag redraws from it.
        /// </summary>
        void ToggleExpand(object sender, EventArgs e)
        {
            if (CurrentQuestion.QuestionAnswer.IsExpanded)
            {
                CurrentQuestion.QuestionAnswer.IsExpanded = false;
            }
            else
            {
                CurrentQuestion.QuestionAnswer.IsExpanded = true;
            }
        }
    }
}

/*
 * Shows one question bound to its data, with a tappable thumbnail for each attachment of its
 * answer. User taps are passed on through MessagingCenter messages named "image", "actions",
 * "comments" and "elsewhere_tap". InitializeComponent runs first so that images_stack exists
 * before thumbnails are added.
 */
using WelneVik.Controls;
using WelneVik.Library.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Question : ContentView
    {
        public question CurrentQuestion;
        public List<answer> CurrentAnswers;
        public Question(question Q, List<answer> As)
        {            
            InitializeComponent();            
            CurrentQuestion = Q;
            // The answers are stored on the question itself, so bindings reached through
            // BindingContext can see them as PossibleAnswers.
            CurrentQuestion.PossibleAnswers = As;           
            this.BindingContext = CurrentQuestion;
           
            //Add Images
            foreach (attachment f in CurrentQuestion.QuestionAnswer.Attachments)
            {
                var im = new AttachmentImage()
                {
                    Source = f.Thumbnail,
                    Aspect = Aspect.AspectFill,
                    Attachment = f,
                    WidthRequest = 150d,
                    MinimumWidthRequest = 150d
                };                
                var ga = new TapGestureRecognizer();
                // Copies the question title onto each attachment, so a receiver of the "image"
                // message has it without the question.
                f.QuestionTitle = CurrentQuestion.QuestionTitle;
                ga.Tapped += ((s, e) =>
                {
                    // Each loop pass captures its own f, so every thumbnail sends its own
                    // attachment.
                    MessagingCenter.Send<ContentView, attachment>(this, "image", f);
                });
                im.GestureRecognizers.Add(ga);

                images_stack.Children.Add(im);
            }            
        }

        void ActionTapped(object sender, EventArgs e)
        {
            MessagingCenter.Send<ContentView, question>(this, "actions", CurrentQuestion);
        }

        void CommentTapped(object sender, EventArgs e)
        {
            MessagingCenter.Send<ContentView, question>(this, "comments", CurrentQuestion);
        }


        void ToggleExpand(object sender, EventArgs e)
        {
            // Flips the answer's IsExpanded flag on each tap.
            if (CurrentQuestion.QuestionAnswer.IsExpanded)
            {
                CurrentQuestion.QuestionAnswer.IsExpanded = false;
            }
            else
            {
                CurrentQuestion.QuestionAnswer.IsExpanded = true;
            }
        }

        void ActionAssignedElsewhereTapped(object sender, EventArgs e)
        {
            // Sends the view itself rather than the question, unlike the other handlers.
            MessagingCenter.Send<ContentView, ContentView>(this, "elsewhere_tap", this);
        }
    }
}

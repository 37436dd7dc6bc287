/*
 * Builds a summary view of one section: the section becomes the binding context, then each of its
 * questions is collapsed and added as a QuestionOverview numbered from 1 in list order.
 * SectionIncomplete pushes the section's own page onto the RootPage that must be the app's main
 * page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WelneVik.Library.Models;
using WelneVik.Views;
using WelneVik.Library;

namespace WelneVik.ModalViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionOverview : ContentView
    {
        /// <summary>
        /// The header labels are exposed through these public fields so code outside the view can
        /// reach them; they stay null until the constructor copies them after InitializeComponent.
        /// </summary>
        public Label SectionTitleLabel;
        public Label SeparatorLabel;
        public Label SectionStatusLabel;
        section CurrentSection;

        public SectionOverview (section S)
        {
            CurrentSection = S;
            // Named XAML elements exist only after this call, so the label copies must follow it.
            InitializeComponent ();
            BindingContext = CurrentSection;

            SectionTitleLabel = SectionTitleLbl;
            SeparatorLabel = SeparatorLbl;
            SectionStatusLabel = SectionStatusLbl;

            var qNumber = 1;
            foreach (question Q in CurrentSection.Questions)
            {
				Q.QuestionAnswer.IsExpanded = false;
                var s1 = new QuestionOverview(Q, qNumber);
                QuestionStack.Children.Add(s1);
                qNumber++;
            }
        }

        /// <summary>
        /// IndexOf finds this section object within the current audit's template sections.
        /// </summary>
        void SectionIncomplete(object sender, EventArgs e) {
            ((RootPage)Application.Current.MainPage).PushPage(new WelneVik.Views.Section(((RootPage)Application.Current.MainPage).CurrentAudit, ((RootPage)Application.Current.MainPage).CurrentAudit.Template.Sections.IndexOf(CurrentSection)));
        }
    }
}

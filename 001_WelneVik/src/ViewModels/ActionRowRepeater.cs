/*
 * Builds a vertical stack of rows from whatever list is bound to ItemSource, rebuilding every row
 * on each change of that property. Actions become ActionRow or ProcessingActionRow controls. Root
 * causes are first resolved against the configured root cause catalogue and then shown as
 * ActionRow controls. Question, IsOverview and ShowProcessing are read only while the rows are
 * built, so they must hold their final values before ItemSource is assigned.
 */
using System;
using Xamarin.Forms;
using System.Collections;
using WelneVik.Library.Models;
using WelneVik.Library;
using System.Linq;

namespace WelneVik.ViewModels
{
    /// <summary>
    /// Builds one row per item when ItemSource is assigned; the rows of an earlier source are
    /// removed first.
    /// </summary>
    public class ActionRowRepeater : StackLayout
    {
        /// <summary>
        /// OneWay bindable list; each change of its value runs HandleSourceChanged, which discards
        /// the existing rows and builds new ones.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(
                propertyName: "ItemSource",
                returnType: typeof(IList),
                declaringType: typeof(ActionRowRepeater),
                defaultValue: default(IList),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: HandleSourceChanged
            );

        /// <summary>
        /// Has no change callback: a new Question reaches only rows built afterwards, since each
        /// row receives it by value at build time.
        /// </summary>
        public static readonly BindableProperty QuestionProperty =
            BindableProperty.Create(
                propertyName: "Question",
                returnType: typeof(question),
                declaringType: typeof(ActionRowRepeater),
                defaultBindingMode: BindingMode.OneWay);

        public IList ItemSource
        {
            get { return (IList)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        /// <summary>
        /// Read only while rows are built, so it must be set before ItemSource to take effect; it
        /// selects ProcessingActionRow with the "Processing" badge.
        /// </summary>
        public bool ShowProcessing { get; set; }

        public question Question
        {
            get { return (question)GetValue(QuestionProperty); }
            set { SetValue(QuestionProperty, value); }
        }

        /// <summary>
        /// Forwarded to ActionRow only; ProcessingActionRow never receives it.
        /// </summary>
        public bool IsOverview { get; set; }

        public ActionRowRepeater() 
        {
            IsOverview = false;
        }

        static void HandleSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var source = newValue as IList;
            // The counter is 1-based and advances once per item, whatever its type and whether a
            // row was added, so labels show the item's position in the list. For example, the
            // source [action, root_cause] gives "Action 1" and "Root Cause 2".
            var acCount = 1;
            ((ActionRowRepeater)bindable).Children.Clear();
            // An item that is neither an action nor a root_cause adds no row but still uses up a
            // number.
            foreach (var item in source)
            {
                if (item is action) 
                {
                    action ac = (action)item;
                    // The due date is shown day-first, e.g. 05/03/2024 for 5 March.
                    if (((ActionRowRepeater)bindable).ShowProcessing)
                    {
                        ((ActionRowRepeater)bindable).Children.Add(new ProcessingActionRow(ac.ActionText, "Action " + acCount + " (Due Date: " + ac.ActionDue.ToString("dd/MM/yyyy") + "):", "actions", item, ((ActionRowRepeater)bindable).Question));
                    }
                    else 
                    {
                        ((ActionRowRepeater)bindable).Children.Add(new ActionRow(ac.ActionText, "Action " + acCount + " (Due Date: " + ac.ActionDue.ToString("dd/MM/yyyy") + "):", "actions", item, ((ActionRowRepeater)bindable).Question, ((ActionRowRepeater)bindable).IsOverview));
                    }
                }

                if (item is root_cause) 
                {
                    root_cause rc = (root_cause)item;
                    // Looks up the primary by id in the configuration and stores the result on the
                    // item itself, so the source objects are modified. An unmatched id leaves
                    // Primary null and the item gets no row.
                    rc.Primary = AppSettings.Configuration.RootCause.Where(e => e.RootCauseId == rc.RootCausePrimary).FirstOrDefault();
                    if (rc.Primary != null) 
                    {
                        // When the primary has secondaries, a secondary id that matches
                        // nothing hides the row entirely instead of falling back to the primary
                        // title.
                        if (rc.Primary.HasSecondary)
                        {
                            rc.Secondary = rc.Primary.RootCauseSecondary.Where(e => e.RootCauseId == rc.RootCauseSecondary).FirstOrDefault();
                            if (rc.Secondary != null) 
                            {
                                // For example, titles "Equipment" and "Wear" give "Equipment >
                                // Wear", followed by a new line with "Comments: ..." when text is
                                // present.
                                string outputText = rc.Primary.RootCauseTitle + " > " + rc.Secondary.RootCauseTitle;
                                if (!String.IsNullOrEmpty(rc.RootCauseText))
                                {
                                    outputText += Environment.NewLine + "Comments: " + rc.RootCauseText;
                                }
                                ((ActionRowRepeater)bindable).Children.Add(new ActionRow(outputText, "Root Cause " + acCount, "root_cause", item, ((ActionRowRepeater)bindable).Question, ((ActionRowRepeater)bindable).IsOverview));
                            }
                        }
                        else
                        {
                            // Without secondaries, the secondary id is ignored and only the
                            // primary title is shown.
                            string outputText = rc.Primary.RootCauseTitle;
                            if (!String.IsNullOrEmpty(rc.RootCauseText))
                            {
                                outputText += Environment.NewLine + "Comments: " + rc.RootCauseText;
                            }
                            ((ActionRowRepeater)bindable).Children.Add(new ActionRow(outputText, "Root Cause " + acCount, "root_cause", item, ((ActionRowRepeater)bindable).Question, ((ActionRowRepeater)bindable).IsOverview));
                        }
                    }
                }

                // Runs after both type checks, so even skipped root causes advance the numbering.
                acCount++;
            }
        }
    }
}

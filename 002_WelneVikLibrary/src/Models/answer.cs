/*
 * Persists one selectable answer of a template: its numeric value, title, colour and the flags
 * that answered_question reads to decide whether root causes or actions are needed.
 */
using System;
using WelneVik.Library.Models;
using SQLite;

namespace WelneVik.Library.Models
{
    public class answer : base_database_model
    {
        public int AnswerValue { get; set; }
        public String AnswerTitle { get; set; }
        public String RootCauseRequired { get; set; }
        public String ActionRequired { get; set; }
        public String AnswerColor { get; set; }

        public int TemplateId { get; set;  }

        /// <summary>
        /// Not a column; gives No Answer Given when the title is empty or null.
        /// </summary>
        [Ignore]
        public String OverviewAnswerTitle
        {
            get
            {
                if (String.IsNullOrEmpty(AnswerTitle))
                    return "No Answer Given";

                return AnswerTitle;
            }
        }


        public answer()
        {
            this.AnswerValue = 0;
            this.AnswerTitle = "";
            this.RootCauseRequired = "";
            this.ActionRequired = "";
            this.AnswerColor = "";

            this.TemplateId = 0;
        }
    }
}

/*
 * Persists a corrective action attached to an answered question, keeping its due date as text and
 * exposing it as a DateTime.
 */
using System;
using WelneVik.Library.Models;
using SQLite;

namespace WelneVik.Library.Models
{
    public class action : base_database_model
    {
        public String ActionText { get; set; }
        public String ActionDueDate { get; set; }
        public int ActionPriority { get; set; }
        public int ActionStandard { get; set; }

        public int AnsweredQuestionId { get; set; }

        /// <summary>
        /// Not a column: the setter writes the yyyy-MM-dd'T'HH:mm:ss text into ActionDueDate, and
        /// the getter parses it back, falling back to the current time when parsing fails.
        /// </summary>
        [Ignore]
        public DateTime ActionDue
        {
            set
            {
                ActionDueDate = value.ToString("yyyy-MM-dd'T'HH:mm:ss");
            }
            get
            {
                DateTime due;

                if (DateTime.TryParse(this.ActionDueDate, out due))
                    return due;

                return DateTime.Now;
            }
        }

        public action()
        {
            this.ActionText = "";
            this.ActionDueDate = "";
            this.ActionPriority = 0;
            this.ActionStandard = 0;

            this.AnsweredQuestionId = 0;

            this.ActionDue = DateTime.Now;
        }
    }
}

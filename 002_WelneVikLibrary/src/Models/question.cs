/*
 * Holds a template question row, with its answered record, possible answers and root causes kept
 * only in memory. LoadQuestionAnswer finds or creates this question's answered_question for one
 * audit, and Save writes the question and then that record.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace WelneVik.Library.Models
{
    public class question : base_database_model {
        public string QuestionId { get; set; }
        public string QuestionTitle { get; set; }
        public string QuestionGuidance { get; set; }
        public int QuestionPosition { get; set; }
        public string DefaultAction { get; set; }
        public string DefaultDeadline { get; set; }
        public string SectionId { get; set; }

        [Ignore]
        public answered_question QuestionAnswer { get; set; }
        [Ignore]
        public List<answer> PossibleAnswers { get; set; }
        [Ignore]
        public List<root_cause_primary> RootCauses { get; set; }

        public question()
        {
            QuestionId = "";
            QuestionTitle = "";
            QuestionGuidance = "";
            DefaultAction = "";
            DefaultDeadline = "";
            SectionId = "";
        }

        public void LoadQuestionAnswer(int audit_id, List<answer> PossibleAnswers, bool create_if_none = true) {
            // Matches on audit id and QuestionId; when several rows match, only the first is used.
            List<answered_question> questionAnswer = new List<answered_question>(AppSettings.Database.Table<answered_question>().Where(e => e.AuditId == audit_id && e.QuestionId == this.QuestionId));
            if (questionAnswer == null || questionAnswer.Count == 0) {
                // With no row yet, one is inserted at once, so opening a question persists an
                // answer record before anything is answered.
                answered_question aq = new answered_question();
                aq.QuestionId = this.QuestionId;
                aq.SectionId = this.SectionId;
                aq.AuditId = audit_id;
                AppSettings.Database.Insert(aq);
                // PossibleAnswers must hold at least one entry; when the first has value
                // int.MinValue, it becomes the new record's current answer. The parameter shares
                // the property's name, so the PossibleAnswers property is not set here.
                if (PossibleAnswers[0].AnswerValue == Int32.MinValue) {
                    aq.CurrentAnswer = PossibleAnswers[0];
                }
                this.QuestionAnswer = aq;
            } else {
                this.QuestionAnswer = questionAnswer[0];
            }
            this.QuestionAnswer.Load(PossibleAnswers);
            
        }

        /// <summary>
        /// Because new hides the base Save, this runs only through a question-typed reference, as
        /// section.Save uses.
        /// </summary>
        public new void Save() {
            base.Save();
            if(QuestionAnswer != null) {
                QuestionAnswer.Save();
            }
        }
    }
}

/*
 * Holds a template section row that owns its questions in memory, along with the per-audit scoring
 * fields that audit.CalculateScore fills. LoadQuestions fetches questions by SectionId,
 * LoadAnswers attaches each question's answer record for one audit, and Save and Delete cascade to
 * the questions.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace WelneVik.Library.Models {
    public class section : base_database_model {

        public string SectionId { get; set; }
        public string SectionTitle { get; set; }
        public int SectionPosition { get; set; }
        /// <summary>
        /// Multiplies this section's score fraction when the template uses section weighting.
        /// </summary>
        public int SectionWeighting { get; set; }
        public int TemplateId { get; set; }

        [Ignore]
        public List<question> Questions { get; set; }
        [Ignore]
        public score CurrentScore { get; set; }
        [Ignore]
        public double ActualScore { get; set; }
        [Ignore]
        public string DisplayScore { get; set; }
        [Ignore]
        public int TotalNonNAQuestions { get; set; }
        [Ignore]
        public bool ShowScore { get; set; }
        [Ignore]
        public bool IsNotComplete {
            get {
                foreach(question question in Questions) {
                    // A section with no questions counts as complete; unlike audit.CanUpload, an
                    // empty Answer text alone does not mark it incomplete.
                    if(question.QuestionAnswer == null || question.QuestionAnswer.CurrentAnswer == null || !question.QuestionAnswer.MeetsRequirements) {
                        return true;
                    }
                }

                return false;
            }
        }
        [Ignore]
        public string SectionStatusText {
            get {
                if(IsNotComplete) {
                    return "INCOMPLETE";
                } else {
                    return "COMPLETE";
                }
            }
        }

        [Ignore]
        public bool ShowStatus {
            get {
                return true;
            }
        }

        public section() {
            SectionId = "";
            SectionTitle = "";
            SectionPosition = 0;
            SectionWeighting = 0;
            TemplateId = 0;
            Questions = new List<question>();
        }

        public void LoadQuestions() {
            Questions = new List<question>(AppSettings.Database.Table<question>().Where(e => e.SectionId == SectionId));
        }

        public void LoadAnswers(int audit_id, List<answer> PossibleAnswers) {

            foreach (question question in Questions) {
                // Every question gets the same possible-answer list, and missing answered rows are
                // inserted through LoadQuestionAnswer.
                question.LoadQuestionAnswer(audit_id, PossibleAnswers);
            }
        }

        public new void Save()
        {
            base.Save();
            foreach (question question in Questions) {
                // Stamps each question with this section's SectionId before saving, so the
                // questions stay linked by that key.
                question.SectionId = SectionId;
                question.Save();
            }
        }
        public new void Delete() {

            foreach (question question in Questions) {
                // question does not hide Delete, so only the question row is removed; its answered
                // record stays in the database.
                question.Delete();
            }

            base.Delete();
        }
    }
}

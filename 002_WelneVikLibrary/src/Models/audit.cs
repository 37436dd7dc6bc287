/*
 * Holds one audit row stored through SQLite, plus question answers, observations and a template
 * graph that live only in memory. LoadForEdit stamps a start time on first open, loads
 * observations, then loads the template with this audit's answers; CanUpload and CalculateScore
 * read that template. LoadForUpload instead loads the answered questions with their attachments,
 * fills AttachmentCount and AuditDateTime, and then drops the template. Delete relies on
 * LoadForUpload so it can remove child observations and answers before the audit row. The display
 * properties turn the due-date string into formatted text, colours and image names.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using static SQLite.SQLite3;

///<summary>
/// Specifies the structure to hold an audit
/// </summary>

namespace WelneVik.Library.Models {
    /// <summary>
    /// Implements INotifyPropertyChanged, but only the BackgroundColor setter raises
    /// PropertyChanged.
    /// </summary>
    public class audit : base_database_model, System.ComponentModel.INotifyPropertyChanged {
        public int TemplateId { get; set; }
        public string ExecutiveSummary { get; set; }
        public string AuditTitle { get; set; }
        public string AuditDescription { get; set; }
        public string AuditLocation { get; set; }
        public long PlannedAuditId { get; set; }
        public string AccountId { get; set; }
        public string TemplateModule { get; set; }
        public string TemplateTitle { get; set; }
        public string TemplateDescription { get; set; }
        /// <summary>
        /// Stored as text. Every due-date property parses it with DateTime.TryParse, which uses the
        /// current culture, so an unparseable value just falls back to the empty or default result.
        /// </summary>
        public string AuditDueDate { get; set; }
        public bool planned { get; set; }
        /// <summary>
        /// DateTime.MinValue marks an audit that has never been opened for edit; LoadForEdit
        /// replaces it with the current time.
        /// </summary>
        public DateTime Started { get; set; }
        public string AuditRef { get; set; }
        /// <summary>
        /// Stored column that LoadForUpload recomputes from the questions' attachments.
        /// </summary>
        public int AttachmentCount { get; set; }
        [Ignore]
        public string UploadReference { get; set; }
        public AuditStatus Status { get; set; }
        /// <summary>
        /// Filled by LoadForUpload from Started, in a yyyy-MM-ddTHH:mm:ss form with no zone offset.
        /// </summary>
        public string AuditDateTime { get; set; }

        /// <summary>
        /// The Ignore attributes keep these collections and computed values out of the SQLite
        /// table.
        /// </summary>
        [Ignore]
        public List<answered_question> Questions { get; set; }
        [Ignore]
        public List<observation> Observations { get; set; }
        [Ignore]
        public string StatusText {
            get {
                // Any other status value yields an empty string.
                switch (Status) {
                    case AuditStatus.NotStarted:
                        return "Pending";
                    case AuditStatus.Incomplete:
                        return "Incomplete";
                    case AuditStatus.Unsubmitted:
                        return "Unsubmitted";
                    default:
                        return "";
                }
            }
        }
        [Ignore]
        public template Template { get; set; }
        /// <summary>
        /// True exactly when FormattedAuditDueDate is non-empty, that is, when AuditDueDate is set
        /// and parses.
        /// </summary>
        [Ignore]
        public bool ShowDueDate {
            get {
                if (string.IsNullOrEmpty(AuditDueDate)) {
                    return false;
                }

                DateTime a_due;

                if (DateTime.TryParse(AuditDueDate, out a_due)) {
                    return true;
                }

                return false;
            }
        }
        [Ignore]
        public string FormattedAuditDueDate {
            get {
                if (!string.IsNullOrEmpty(AuditDueDate)) {
                    DateTime a_due;

                    if (DateTime.TryParse(AuditDueDate, out a_due)) {
                        // Formats as day/month/year, whatever culture was used to parse the value.
                        return a_due.ToString("dd/MM/yyyy");
                    }
                }
                return "";
            }
        }

        [Ignore]
        public string TextColor {
            get {
                if (!string.IsNullOrEmpty(AuditDueDate)) {
                    DateTime a_due;
                    if (DateTime.TryParse(AuditDueDate, out a_due)) {
                        // A date-only due value parses to midnight, so from the start of the due
                        // day the audit already counts as overdue.
                        if (DateTime.Now > a_due) {
                            return "#c00c00";
                        }
                        // Due within the next 30 days: a due date 10 days ahead is before Now+30
                        // and takes this branch, while one 40 days ahead falls through to the
                        // default.
                        if (DateTime.Now.AddDays(30) > a_due) {
                            return "#ffa500";
                        }
                    }
                }
                // Empty, unparseable or far-off due dates use the default colour.
                return "#000000";
            }
        }

        [Ignore]
        public string ImageColor {
            // Uses the same thresholds as TextColor but returns image names instead of colour
            // codes.
            get {
                if (!string.IsNullOrEmpty(AuditDueDate)) {
                    DateTime a_due;
                    if (DateTime.TryParse(AuditDueDate, out a_due)) {

                        if (DateTime.Now > a_due) {

                            return "red_audit";
                        }

                        if (DateTime.Now.AddDays(30) > a_due) {
                            return "yellow_audit";
                        }
                        
                    }
                }
                return "green_audit";
            }
        }

        [Ignore]
        public bool CanUpload {
            get {
                // When configuration allows unanswered questions, the template is not inspected at
                // all.
                if (AppSettings.Configuration.AllowUnanswered) {
                    return true;
                }

                // Needs Template populated with sections, questions and QuestionAnswer objects, as
                // LoadForEdit leaves it; after LoadForUpload, Template is null.
                foreach (section section in Template.Sections) {
                    foreach (question question in section.Questions) {
                        // A question blocks upload when it has no current answer, an empty Answer
                        // text, or fails MeetsRequirements; the first such question ends the scan.
                        if (question.QuestionAnswer.CurrentAnswer == null ||
                            question.QuestionAnswer.Answer == "" ||
                            !question.QuestionAnswer.MeetsRequirements) {
                            return false;
                        }
                    }
                }

                return true;
            }
        }
        [Ignore]
        public bool ShowIncomplete {
            get {
                // Mirrors CanUpload, so it reads Template in the same way.
                return !CanUpload;
            }
        }

        private string backgroundColor { get; set; }
        [Ignore]
        public string BackgroundColor {
            get {
                return backgroundColor;
            }
            set {
                // Raises PropertyChanged only on an actual change, so assigning the same colour
                // again does not refresh bindings.
                if(backgroundColor != value) {
                    backgroundColor = value;
                    if (PropertyChanged != null) {
                        PropertyChanged(this, new PropertyChangedEventArgs("BackgroundColor"));
                    }
                }
            }
        }

        [Ignore]
        public string StartedDateText {
            get {
                // Stays empty until the audit has both a start time and a status past NotStarted.
                if (Started != DateTime.MinValue && Status != AuditStatus.NotStarted) {
                    return "Started: " + Started.ToString("dd/MM/yyyy");
                } else {
                    return "";
                }
            }
        }
        [Ignore]
        public bool UploadSuccessful { get; set; }

        /// <summary>
        /// Template starts as an empty template object so readers have something before any load;
        /// Status starts as NotStarted and Started as MinValue.
        /// </summary>
        public audit() {
            TemplateId = 0;
            ExecutiveSummary = "";
            AuditTitle = "";
            AuditDescription = "";
            AccountId = "";
            AuditLocation = "";
            Questions = new List<answered_question>();
            Observations = new List<observation>();
            Template = new template();
            Status = AuditStatus.NotStarted;
            backgroundColor = "#FFFFFF";
            AuditDateTime = "";
            Started = DateTime.MinValue;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A call to Save() with no argument resolves to this overload rather than the base one, so
        /// by default only the audit row is written; pass true to save the template graph as well.
        /// </summary>
        public void Save(bool save_details = false) {
            base.Save();

            if(save_details && Template != null) {
                Template.Save();
            }
        }
        /// <summary>
        /// Refreshes Observations and Questions from the database first, so child rows are deleted
        /// whatever the in-memory lists held; the audit row is deleted last.
        /// </summary>
        public void Delete() {

            LoadForUpload();

            foreach (observation o in Observations) {
                o.Delete();
            }
            foreach (answered_question q in Questions) {
                q.Delete();
            }

            base.Delete();
        }

        public void LoadForEdit() {

            // The first edit stamps Started and saves at once, so StartedDateText and later
            // AuditDateTime carry a real time.
            if (Started == DateTime.MinValue) {
                Started = DateTime.Now;
                Save();
            }

            LoadObs();

            // A template row with this TemplateId is expected here; once its structure is loaded,
            // LoadAnswers receives this audit's row id.
            Template = AppSettings.Database.Table<template>().Where(e => e.TemplateId == TemplateId).FirstOrDefault();
            Template.Load();
            Template.LoadAnswers(id);            
        }

        public void LoadForUpload() {

            // Unlike LoadForEdit, this tolerates a missing template row.
            Template = AppSettings.Database.Table<template>().Where(e => e.TemplateId == TemplateId).FirstOrDefault();
            if (Template != null) {
                Template.Load();
            }
            LoadObs();

            // Questions come straight from this audit's answered_question rows rather than from
            // the template, so only rows that already exist are included.
            Questions = new List<answered_question>(AppSettings.Database.Table<answered_question>().Where(e => e.AuditId == id));
            foreach (answered_question question in Questions) {
                // With no template row there are no possible answers, but the children still load.
                question.Load(Template != null ? Template.Answers : new List<answer>());
            }

            // Sums each loaded question's Attachments count; for example, three questions with 2,
            // 0 and 1 attachments give 3.
            AttachmentCount = Questions.Sum(e => e.Attachments.Count);

            AuditDateTime = Started.ToString("yyyy-MM-dd'T'HH:mm:ss");

            // The template graph is dropped once the answers are loaded; anything that reads
            // Template afterwards needs LoadForEdit again.
            Template = null;
        }

        public void LoadObs() {
            // Replaces Observations with the observation rows whose AuditId matches this row's id.
            Observations = new List<observation>(AppSettings.Database.Table<observation>().Where(e => e.AuditId == id));
        }

        private void LoadQuestionAnswers() {
            Questions = new List<answered_question>(AppSettings.Database.Table<answered_question>().Where(e => e.AuditId == id));
        }

        /// <summary>
        /// Fills scores on Template and its sections from the current answers and needs the
        /// template as LoadForEdit leaves it. Answer values int.MinValue and int.MinValue + 1, like
        /// a missing answer, are left out of every count and sum.
        /// </summary>
        public void CalculateScore() {
            if (AppSettings.Configuration.DisplayScore) {
                if (Template.TemplateType.ToLower() == "standard") {
                    // maxA is the highest AnswerValue among the template's answers and serves as
                    // the per-question maximum; Max on an empty Answers list throws.
                    int maxA = Template.Answers.Max(e => e.AnswerValue);

                    foreach (section section in Template.Sections) {
                        // Counts the questions whose current answer exists and is neither excluded
                        // value.
                        section.TotalNonNAQuestions = section.Questions.Where(e => (e.QuestionAnswer.CurrentAnswer != null ? (e.QuestionAnswer.CurrentAnswer.AnswerValue != int.MinValue && e.QuestionAnswer.CurrentAnswer.AnswerValue != (Int32.MinValue + 1)) : false)).Count();
                        section.ActualScore = section.Questions.Where(e => (e.QuestionAnswer.CurrentAnswer != null ? (e.QuestionAnswer.CurrentAnswer.AnswerValue != int.MinValue && e.QuestionAnswer.CurrentAnswer.AnswerValue != (Int32.MinValue + 1)) : false)).Sum(e => e.QuestionAnswer.CurrentAnswer.AnswerValue);
                        
                        if (Template.UsingSectionWeighting) {
                            // Weighted example: 5 counted questions with maxA 4 give 20 possible;
                            // answers summing to 15 with weighting 20 give ActualScore 15 / 20 *
                            // 20 = 15.
                            int section_possible = section.TotalNonNAQuestions * maxA;
                            if (section_possible > 0) {
                                section.ActualScore = ( section.ActualScore / section_possible ) * section.SectionWeighting;
                            } else {
                                section.ActualScore = 0;
                            }
                            section.ShowScore = true;
                            double section_score;
                            if(section.SectionWeighting > 0) {
                                // Converts back to a fraction of the section's possible score: 15
                                // / 20 = 0.75. This is shown with P2 as a percentage and then
                                // scaled to 75 for matching the score bands.
                                section_score = section.ActualScore / section.SectionWeighting;
                            } else {
                                section_score = 0;
                            }
                            
                            section.DisplayScore = string.Format("{0:P2}", section_score);
                            section_score = section_score * 100;
                            // The first band whose inclusive range contains the value wins; with
                            // no match, CurrentScore keeps its previous value.
                            foreach (score row in Template.Scores) {
                                if (section_score >= row.ScoreValueLower && section_score <= row.ScoreValueUpper) {
                                    section.CurrentScore = row;
                                    break;
                                }
                            }
                        } else {
                            section.ShowScore = false;
                        }

                    }

                    if (Template.UsingSectionWeighting) {
                        // The weighted total is the sum of the weighted section scores, so it
                        // lands on a 0 to 100 scale only when the weightings add up to 100.
                        Template.ActualScore = Template.Sections.Sum(e=>e.ActualScore);
                    } else {
                        // Unweighted example: 10 counted questions across all sections with maxA 4
                        // give 40 possible, and a raw sum of 30 gives 30 / 40 * 100 = 75.
                        int possible = Template.Sections.Sum(e => e.TotalNonNAQuestions) * maxA;
                        if (possible > 0) {
                            Template.ActualScore = Template.Sections.Sum(e => e.ActualScore)/ possible *100;
                        } else {
                            Template.ActualScore = 0;
                        }
                    }

                    if (AppSettings.Configuration.DisplayAverageScoreInstead) {
                        // This is the mean answer value per answered question, 0 with none
                        // answered. With weighting on, the sum includes the weighting.
                        int answered = Template.Sections.Sum(e => e.TotalNonNAQuestions);
                        Template.DisplayScore = string.Format("{0:0.00}", answered > 0 ? Template.Sections.Sum(e => e.ActualScore)/answered : 0);
                    } else {
                        // ActualScore is held on a 0 to 100 scale, so it is divided by 100 before
                        // P2 formatting; 75 shows as 75.00 percent.
                        Template.DisplayScore = string.Format("{0:P2}", Template.ActualScore/100);
                    }
                    

                    // Uses the same first-match band rule as the sections, applied to the template
                    // total.
                    foreach (score row in Template.Scores) {
                        if (Template.ActualScore >= row.ScoreValueLower && Template.ActualScore <= row.ScoreValueUpper) {
                            Template.CurrentScore = row;
                            break;
                        }
                    }
                } else {
                    foreach (section section in Template.Sections) {
                        // Non-standard templates add up raw answer values, not-applicable markers
                        // left out, and show that total without a percentage.
                        section.ActualScore = section.Questions.Where(e => e.QuestionAnswer.CurrentAnswer != null && e.QuestionAnswer.CurrentAnswer.AnswerValue != int.MinValue && e.QuestionAnswer.CurrentAnswer.AnswerValue != (Int32.MinValue + 1)).Sum(e => e.QuestionAnswer.CurrentAnswer.AnswerValue);
                        section.ShowScore = false;
                    }

                    Template.ActualScore = Template.Sections.Sum(e => e.ActualScore);
                    // The total is shown as a plain number, and the bands below compare against
                    // this raw sum.
                    Template.DisplayScore = Template.ActualScore.ToString();

                    foreach (score row in Template.Scores) {
                        if (Template.ActualScore >= row.ScoreValueLower && Template.ActualScore <= row.ScoreValueUpper) {
                            Template.CurrentScore = row;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties each question's Attachments collection in memory only; nothing here writes to
        /// the database, and AttachmentCount keeps its old value.
        /// </summary>
        public void RemoveAttachments() {
            foreach(answered_question question in Questions) {
                question.Attachments.Clear();
            }
        }
    }
}

/*
 * Stores one question's response within an audit and serves as the bindable view model for it.
 * Load matches the stored Answer text against the template's possible answers to set
 * CurrentAnswer, then reads the row's actions, root causes and attachments by this row's id; Save
 * and Delete walk those same lists. Most view properties are computed from CurrentAnswer and the
 * three lists and carry [Ignore] so they are not columns. Setting CurrentAnswer or IsExpanded
 * saves the row at once and raises PropertyChanged for the computed properties that depend on
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelneVik.Library.Models;
using SQLite;

namespace WelneVik.Library.Models
{
    public class answered_question : base_database_model, INotifyPropertyChanged
    {
        public String SectionId { get; set; }
        public String QuestionId { get; set; }
        /// <summary>
        /// Text form of the chosen AnswerValue; Load may replace it with N or X.
        /// </summary>
        public String Answer { get; set; }
        public String Comment { get; set; }
        public bool ActionAssignedElsewhere { get; set; }

        public int AuditId { get; set; }
        
        /// <summary>
        /// Stored column behind IsExpanded, so the expanded state survives a reload.
        /// </summary>
        public bool isExpanded { get; set; }

        /// <summary>
        /// The three lists are not columns; the constructor starts them empty, Load replaces them,
        /// and the Show and Count properties read them without null checks.
        /// </summary>
        [Ignore]
        public List<action> Actions { get; set; }

        [Ignore]
        public List<root_cause> RootCause { get; set; }

        [Ignore]
        public List<attachment> Attachments { get; set; }

        [Ignore]
        public bool ShowComments
        {
            get
            {
                return !string.IsNullOrEmpty(Comment);
            }
        }

        [Ignore]
        public bool ShowActions
        {
            get
            {
                // Also true with no action rows when the action is assigned elsewhere.
                return Actions.Count > 0 || ActionAssignedElsewhere;
            }
        }

        [Ignore]
        public bool ShowRootCauses
        {
            get
            {
                return RootCause.Count > 0;
            }
        }

        [Ignore]
        public bool ShowImages
        {
            get
            {
                return Attachments.Count > 0;
            }
        }

        [Ignore]
        public bool ShowExpand
        {
            get
            {
                // True when any of the four sections has content to show.
                return ShowComments || ShowActions || ShowRootCauses || ShowImages;
            }
        }

        /// <summary>
        /// A new value is stored and ShowActions, ShowExpand and AttachmentImage are notified, as
        /// all three read ActionAssignedElsewhere; unlike CurrentAnswer, the row is not saved here.
        /// </summary>
        [Ignore]
        public bool ActionIsAssignedElsehwere
        {
            set
            {
                if (value != ActionAssignedElsewhere)
                {
                    ActionAssignedElsewhere = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ActionIsAssignedElsehwere"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ShowActions"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ShowExpand"));
                        PropertyChanged(this, new PropertyChangedEventArgs("AttachmentImage"));
                    }
                }
            }

            get
            {
                return ActionAssignedElsewhere;
            }
        }

        [Ignore]
        public string ExpandImage
        {
            get
            {
                if (!IsExpanded)
                    return "expand";

                return "collapse";
            }
        }

        [Ignore]
        public bool HasAnswer
        {
            get
            {
                if (this.CurrentAnswer != null)
                    return true;

                return false;
            }
        }

        [Ignore]
        public bool HasNoAnswer
        {
            get
            {
                if (this.CurrentAnswer == null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Private backing value; BackgroundColor, BackgroundColorTint and OverviewColor read it
        /// directly.
        /// </summary>
        answer _CurrentAnswer { set; get; }


        [Ignore]
        public answer CurrentAnswer
        {
            get
            {
                return _CurrentAnswer;
            }
            // base.Save writes only this row, not the child lists that the hiding Save also
            // writes. The AnswerValue goes into Answer as text, e.g. value 3 stores "3", so a
            // later Load can match it again.
            set
            {
                if (_CurrentAnswer != value)
                {
                    this._CurrentAnswer = value;

                    this.Answer = this._CurrentAnswer.AnswerValue.ToString();

                    base.Save();

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CurrentAnswer"));
                        PropertyChanged(this, new PropertyChangedEventArgs("BackgroundColor"));
                        PropertyChanged(this, new PropertyChangedEventArgs("BackgroundColorTint"));
                        PropertyChanged(this, new PropertyChangedEventArgs("AttachmentImage"));
                    }
                }
            }
        }

        /// <summary>
        /// These flags are compared after ToUpper, so y, Req or opt also match; any other text, or
        /// no answer at all, counts as not required.
        /// </summary>
        [Ignore]
        public bool IsActionRequired
        {
            get
            {
                if (CurrentAnswer != null && CurrentAnswer.ActionRequired.ToUpper() == "Y")
                    return true;

                return false;
            }
        }

        [Ignore]
        public bool IsRootCauseRequired
        {
            get
            {
                if (CurrentAnswer != null && CurrentAnswer.RootCauseRequired.ToUpper() == "REQ")
                    return true;

                return false;
            }
        }

        [Ignore]
        public bool IsRootCauseOptional
        {
            get
            {
                if (CurrentAnswer != null && CurrentAnswer.RootCauseRequired.ToUpper() == "OPT")
                    return true;

                return false;
            }
        }

        /// <summary>
        /// False only when a required root cause list is empty, or a required action has none and
        /// is not assigned elsewhere; with nothing required it is true, even with no answer.
        /// </summary>
        [Ignore]
        public bool MeetsRequirements
        {
            get
            {
                if (IsRootCauseRequired && RootCause.Count == 0)
                    return false;

                if (IsActionRequired && Actions.Count == 0 && !ActionAssignedElsewhere)
                    return false;

                return true;
            }
        }

        [Ignore]
        public string BackgroundColor
        {
            get
            {
                if (_CurrentAnswer != null)
                    return _CurrentAnswer.AnswerColor;

                return "#737B82";
            }
        }

        /// <summary>
        /// Puts 4D in front of the colour's hex digits as an alpha byte, e.g. #FF0000 becomes
        /// #4DFF0000; this expects AnswerColor as a six-digit #RRGGBB value.
        /// </summary>
        [Ignore]
        public string BackgroundColorTint
        {
            get
            {
                if (_CurrentAnswer != null)
                    return "#4D" + _CurrentAnswer.AnswerColor.Replace("#", "");

                return "#FFFFFF";
            }
        }

        [Ignore]
        public string OverviewColor
        {
            get
            {
                if (_CurrentAnswer != null)
                    return _CurrentAnswer.AnswerColor;

                return "#c4c4c4";
            }
        }

        /// <summary>
        /// Blue when nothing is required, green when the requirements are met, red while a required
        /// root cause or action is still missing.
        /// </summary>
        [Ignore]
        public string AttachmentImage
        {
            get
            {
                if (IsRootCauseRequired || IsActionRequired)
                {
                    if (MeetsRequirements)
                        return "green_plus";

                    return "red_plus";
                }

                return "blue_plus";
            }
        }

        [Ignore]
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            // A change is saved at once through base.Save and notifies ExpandImage, whose expand
            // or collapse name depends on it.
            set
            {
                if (this.isExpanded != value)
                {
                    isExpanded = value;

                    base.Save();

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsExpanded"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ExpandImage"));
                    }
                }
            }
        }

        [Ignore]
        public action NewAction { set; get; }

        [Ignore]
        public root_cause NewRootCause { get; set; }

        [Ignore]
        public int ActionsCount
        {
            get
            {
                return this.Actions.Count;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public answered_question()
        {
            this.SectionId = "";
            this.QuestionId = "";
            this.Answer = "";
            this.Comment = "";

            this.Actions = new List<action>();
            this.RootCause = new List<root_cause>();
            this.Attachments = new List<attachment>();
        }

        /// <summary>
        /// Hides the base Load. Each matching answer overwrites the previous one, so with duplicate
        /// values the last in PossibleAnswers wins; e.g. Answer "2" picks the answer whose
        /// AnswerValue is 2.
        /// </summary>
        public new void Load(List<answer> PossibleAnswers)
        {
            foreach (answer check in PossibleAnswers)
            {
                // "N" is an N/A answer that was saved again after an earlier Load.
                if (check.AnswerValue.ToString() == Answer || (Answer == "N" && check.AnswerValue <= Int32.MinValue + 1))
                    _CurrentAnswer = check;
            }

            if (CurrentAnswer != null)
            {
                // Answer values Int32.MinValue and Int32.MinValue + 1 are rewritten to "N". No
                // match gives "X". Either way the Answer text no longer equals an AnswerValue.
                if (CurrentAnswer.AnswerValue == Int32.MinValue)
                    Answer = "N";
                else if(CurrentAnswer.AnswerValue == Int32.MinValue + 1)
                    Answer = "N";
            }
            else
                Answer = "X";

            
            // Children are fetched by this.id, so the row must already have its key; each
            // attachment then reads its file into AttachmentFile.
            Actions = new List<action>(AppSettings.Database.Table<action>().Where(e => e.AnsweredQuestionId == this.id));
            RootCause = new List<root_cause>(AppSettings.Database.Table<root_cause>().Where(e => e.AnsweredQuestionId == this.id));
            Attachments = new List<attachment>(AppSettings.Database.Table<attachment>().Where(e => e.AnsweredQuestionId == this.id));

            foreach (attachment attachment in Attachments)
            {
                attachment.GetBase64();
            }
        }

        /// <summary>
        /// The row itself is saved first, then every child gets this.id as AnsweredQuestionId and
        /// is saved, which is the link Load queries on.
        /// </summary>
        public new void Save()
        {
            base.Save();

            foreach (action item in Actions)
            {
                item.AnsweredQuestionId = this.id;
                item.Save();
            }

            foreach (root_cause item in RootCause)
            {
                item.AnsweredQuestionId = this.id;
                item.Save();
            }

            foreach (attachment item in Attachments)
            {
                item.AnsweredQuestionId = this.id;
                item.Save();
            }
        }

        /// <summary>
        /// Children in the three lists are deleted before the row itself; child rows not loaded
        /// into the lists stay in the database.
        /// </summary>
        public new void Delete()
        {
            foreach (action item in Actions)
            {
                item.Delete();
            }

            foreach (root_cause item in RootCause)
            {
                item.Delete();
            }

            foreach (attachment item in Attachments)
            {
                item.Delete();
            }

            base.Delete();
        }
    }
}

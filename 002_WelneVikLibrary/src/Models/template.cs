/*
 * A template row stored through SQLite, with its answers, scores and sections held in child lists
 * that [Ignore] keeps out of the table. Load rebuilds those lists from the database by TemplateId
 * and puts a synthetic N/A answer first. Save writes the row and stamps each child with
 * TemplateId. DeleteData and Delete reload the children before removing them. Change events keep
 * bound views of the download icon and background colour current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SQLite;
using System.Linq;

namespace WelneVik.Library.Models
{
    public class template : base_database_model, INotifyPropertyChanged
    {
        public int TemplateId { get; set; }
        public string TemplateModule { get; set; }
        public string TemplateTitle { get; set; }
        public string TemplateDescription { get; set; }
        public string TemplateType { get; set; }
        public int MasterId { get; set; }
        /// <summary>
        /// Stored as "Y"/"N" text, like the two Use flags; the Is and Using properties below treat
        /// only an exact "Y" as true.
        /// </summary>
        public string NADefault { get; set; }
        public string UseTemplateTitle { get; set; }
        public string UseSectionWeighting { get; set; }
        /// <summary>
        /// Setting Downloaded directly raises no change event; use HasDownloaded when the icon must
        /// refresh.
        /// </summary>
        public bool Downloaded { get; set; }
        public bool HasUpdate { get; set; }
        public int UpdateTemplateId { get; set; }

        [Ignore]
        public List<answer> Answers { get; set; }
        [Ignore]
        public List<score> Scores { get; set; }
        [Ignore]
        public List<section> Sections { get; set; }

        /// <summary>
        /// Chooses an image name from the two flags. Not downloaded gives "download_green",
        /// whatever HasUpdate is. Downloaded gives "update_template_icon" when an update exists,
        /// else "template".
        /// </summary>
        [Ignore]
        public string DownloadImage
        {
            get
            {
                if (Downloaded)
                {
                    if (HasUpdate)
                        return "update_template_icon";
                    else
                        return "template";
                }
                else
                {
                    return "download_green";
                }
            }
        }

        [Ignore]
        public bool IsNADefault
        {
            get
            {
                return NADefault == "Y";
            }
        }

        [Ignore]
        public bool UsingTemplateTitle
        {
            get
            {
                return UseTemplateTitle == "Y";
            }
        }

        [Ignore]
        public bool UsingSectionWeighting
        {
            get
            {
                return UseSectionWeighting == "Y";
            }
        }

        /// <summary>
        /// Change-notifying view of Downloaded. A real change also raises DownloadImage, because
        /// that name is derived from Downloaded; assigning the same value raises nothing.
        /// </summary>
        [Ignore]
        public bool HasDownloaded
        {
            get
            {
                return Downloaded;
            }
            set
            {
                if (Downloaded != value)
                {
                    Downloaded = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("HasDownloaded"));
                        PropertyChanged(this, new PropertyChangedEventArgs("DownloadImage"));
                    }
                }
            }
        }

        /// <summary>
        /// Backing value for BackgroundColor, set to white (#FFFFFF) by the constructor.
        /// </summary>
        private string backgroundColor { get; set; }
        [Ignore]
        public string BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("BackgroundColor"));
                    }
                }
            }
        }

        [Ignore]
        public score CurrentScore { get; set; }
        [Ignore]
        public double ActualScore { get; set; }
        [Ignore]
        public string DisplayScore { get; set; }


        /// <summary>
        /// Sets strings to empty and flags to "N" so the Y checks read false. It also creates empty
        /// child lists, so the template can be saved or iterated before Load.
        /// </summary>
        public template()
        {
            this.TemplateId = 0;
            this.TemplateModule = "";
            this.TemplateTitle = "";
            this.TemplateDescription = "";
            this.TemplateType = "";
            this.NADefault = "N";
            this.UseTemplateTitle = "N";
            this.UseSectionWeighting = "N";
            this.MasterId = 0;
            this.Downloaded = false;
            this.backgroundColor = "#FFFFFF";
            this.HasUpdate = false;
            this.UpdateTemplateId = 0;

            this.Answers = new List<answer>();
            this.Scores = new List<score>();
            this.Sections = new List<section>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Replaces the child lists with database rows for this TemplateId, with sections ordered
        /// by SectionPosition, then has each section load its questions. Unsaved children in memory
        /// are discarded.
        /// </summary>
        public void Load()
        {
            this.Sections = new List<section>(AppSettings.Database.Table<section>().Where(e => e.TemplateId == this.TemplateId).OrderBy(e => e.SectionPosition));
            this.Scores = new List<score>(AppSettings.Database.Table<score>().Where(e => e.TemplateId == this.TemplateId));
            this.Answers = new List<answer>(AppSettings.Database.Table<answer>().Where(e => e.TemplateId == this.TemplateId));

            // Prepends a synthetic N/A answer whose value marks the mode: int.MinValue when
            // NADefault is "Y", int.MinValue + 1 otherwise.
            answer na = new answer();
            na.AnswerTitle = "N/A";
            if (IsNADefault == true)
            {
                na.AnswerValue = int.MinValue;
            }
            else
            {
                na.AnswerValue = Int32.MinValue + 1;
            }
            na.ActionRequired = "N";
            na.AnswerColor = "#000000";
            na.RootCauseRequired = "nreq";
            this.Answers.Insert(0, na);

            foreach (section s in this.Sections)
            {
                s.LoadQuestions();
            }
        }

        /// <summary>
        /// Passes the full answer list, N/A included, to every section for the given audit, so
        /// Sections and Answers should already be filled, normally by Load.
        /// </summary>
        public void LoadAnswers(int audit_id)
        {
            foreach (section s in this.Sections)
            {
                s.LoadAnswers(audit_id, this.Answers);
            }
        }

        public void Save()
        {
            // The template row is saved first. Each answer, score and section is then stamped with
            // TemplateId before its own save, so Load's filters find them again.
            base.Save();
            // After Load, Answers also holds the synthetic N/A entry, which is not stored.
            foreach (var a in Answers.Where(e => e.AnswerValue > Int32.MinValue + 1))
            {
                a.TemplateId = TemplateId;
                a.Save();
            }
            foreach (var sr in Scores)
            {
                sr.TemplateId = TemplateId;
                sr.Save();
            }
            foreach (var s in Sections)
            {
                s.TemplateId = TemplateId;
                s.Save();
            }
        }

        /// <summary>
        /// Removes the downloaded content but keeps the template row. Load fetches the current
        /// children, each is deleted, Downloaded is cleared and the row saved again, then both
        /// icon-related change events fire.
        /// </summary>
        public void DeleteData()
        {
            this.Load();
            foreach (var a in Answers)
            {
                a.Delete();
            }
            foreach (var sr in Scores)
            {
                sr.Delete();
            }
            foreach (var s in Sections)
            {
                s.Delete();
            }
            Downloaded = false;
            base.Save();
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("HasDownloaded"));
                PropertyChanged(this, new PropertyChangedEventArgs("DownloadImage"));
            }
        }

        /// <summary>
        /// Like DeleteData, but also deletes the template row itself and raises no change events.
        /// </summary>
        public void Delete()
        {
            this.Load();
            foreach (var a in Answers)
            {
                a.Delete();
            }
            foreach (var sr in Scores)
            {
                sr.Delete();
            }
            foreach (var s in Sections)
            {
                s.Delete();
            }
            base.Delete();
        }
    }
}

/*
 * Checks the model rules and helpers that the pages use, mostly without any page shown. Database()
 * gives a test a new database file in a fresh temp folder. It also sets a default settings object
 * as AppSettings.Configuration, which the scoring and upload rules read. The answers Zero, One,
 * Two and NA, with the builders Section and Audit, make in-memory templates without saving them.
 * Only the image-type test starts the app, because it needs a Views.Section. The API test runs
 * against the service that Support starts and stops.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelneVik.FormsHost;
using WelneVik.Library;
using WelneVik.Library.Helpers;
using WelneVik.Library.Models;
using Xunit;

namespace WelneVik.Tests
{
    /// <summary>The rules and error paths that the pages rest on.</summary>
    public class RulesTests
    {
        static void Database()
        {
            AppSettings.LoadSettings(Path.Combine(Directory.CreateTempSubdirectory("welnevik-rules").FullName, "database.sql"));
            AppSettings.Configuration = new settings();
        }

        /// <summary>
        /// The requirement flags use mixed case, so the rules are checked against more than one
        /// spelling. NA carries int.MinValue + 1, the value the models treat as N/A.
        /// </summary>
        static readonly answer Zero = new answer { AnswerValue = 0, AnswerTitle = "No", ActionRequired = "Y", RootCauseRequired = "REQ", AnswerColor = "#C00C00" };
        static readonly answer One = new answer { AnswerValue = 1, AnswerTitle = "Partly", ActionRequired = "N", RootCauseRequired = "opt", AnswerColor = "#FFA500" };
        static readonly answer Two = new answer { AnswerValue = 2, AnswerTitle = "Yes", ActionRequired = "N", RootCauseRequired = "NREQ", AnswerColor = "#308E0B" };
        static readonly answer NA = new answer { AnswerValue = int.MinValue + 1, AnswerTitle = "N/A", ActionRequired = "N", RootCauseRequired = "nreq" };

        static answered_question Answered(answer a)
        {
            var q = new answered_question();
            q.CurrentAnswer = a;
            return q;
        }

        static section Section(int weighting, params answer[] answers) => new section
        {
            SectionWeighting = weighting,
            Questions = answers.Select(a => new question { QuestionAnswer = Answered(a) }).ToList()
        };

        /// <summary>
        /// Scores run 0 to 49.99 for Poor and 50 to 100 for Good, so exactly 50 is Good. The bool
        /// becomes "Y" or "N" for UseSectionWeighting.
        /// </summary>
        static audit Audit(string type, bool weighting, params section[] sections) => new audit
        {
            Template = new template
            {
                TemplateType = type,
                UseSectionWeighting = weighting ? "Y" : "N",
                Answers = new List<answer> { NA, Zero, One, Two },
                Scores = new List<score>
                {
                    new score { ScoreValueLower = 0, ScoreValueUpper = 49.99, ScoreTitle = "Poor" },
                    new score { ScoreValueLower = 50, ScoreValueUpper = 100, ScoreTitle = "Good" }
                },
                Sections = sections.ToList()
            }
        };

        [Fact]
        public void RowsAreEqualOnlyAsTheSameStoredRowOrTheSameUnsavedOne()
        {
            // Equality goes by id. Two unsaved rows with the default id differ, an unsaved row
            // equals only itself, and saved rows with the same id are equal.
            var unsaved = new answer();
            Assert.False(unsaved.Equals(null));
            Assert.False(unsaved.Equals("N/A"));
            Assert.False(unsaved.Equals(new answer()));
            Assert.True(unsaved.Equals(unsaved));
            Assert.True(new answer { id = 3 }.Equals(new answer { id = 3 }));
        }

        [Fact]
        public void CalculateScoreWeightsSectionsLeavesOutNAAndPicksBands()
        {
            Database();
            // Weighted: 3 of 4 in a section weighted 60 is 45; 0 of 2 (N/A left out) weighted 40 is 0.
            var weighted = Audit("standard", true, Section(60, Two, One), Section(40, Zero, NA));
            weighted.CalculateScore();
            Assert.Equal(45, weighted.Template.ActualScore);
            Assert.Equal(string.Format("{0:P2}", 0.75), weighted.Template.Sections[0].DisplayScore);
            Assert.Equal("Good", weighted.Template.Sections[0].CurrentScore.ScoreTitle);
            // The N/A question is left out of the section's count of questions to score.
            Assert.Equal(1, weighted.Template.Sections[1].TotalNonNAQuestions);
            Assert.Equal("Poor", weighted.Template.CurrentScore.ScoreTitle);

            // Unweighted: 3 points of 6 possible is 50%; the average instead is 1.00 a question.
            var plain = Audit("Standard", false, Section(0, Two, One), Section(0, Zero, NA));
            plain.CalculateScore();
            Assert.Equal(50, plain.Template.ActualScore);
            // Sections don't show a score without section weighting.
            Assert.False(plain.Template.Sections[0].ShowScore);
            Assert.Equal("Good", plain.Template.CurrentScore.ScoreTitle);
            // Setting DisplayAverageScore switches DisplayScore to the average per question once
            // the score is calculated again.
            AppSettings.Configuration.DisplayAverageScore = "Y";
            plain.CalculateScore();
            Assert.Equal(string.Format("{0:0.00}", 1.0), plain.Template.DisplayScore);
        }

        [Fact]
        public void NonStandardTemplatesTotalTheAnswersWithoutNA()
        {
            Database();
            // A non-standard type adds up the raw values. Both the int.MinValue + 1 and the
            // int.MinValue N/A entries are skipped, so 2 + 1 = 3 and the sections hold 2 and 1.
            var points = Audit("Points", false, Section(0, Two, NA), Section(0, One, new answer { AnswerValue = int.MinValue, AnswerTitle = "N/A" }));
            points.CalculateScore();
            Assert.Equal("3", points.Template.DisplayScore);
            Assert.Equal(new double[] { 2, 1 }, points.Template.Sections.Select(s => s.ActualScore));
        }

        [Fact]
        public void RequirementsDecideCompletenessUploadAndThePlusIcon()
        {
            Database();
            // Zero needs both an action and a root cause. A root cause alone is not enough, but
            // ActionAssignedElsewhere covers the action, and the icon turns from red to green.
            var q = Answered(Zero);
            Assert.True(q.IsActionRequired && q.IsRootCauseRequired && !q.MeetsRequirements);
            Assert.Equal("red_plus", q.AttachmentImage);
            q.RootCause.Add(new root_cause());
            Assert.False(q.MeetsRequirements);
            q.ActionAssignedElsewhere = true;
            Assert.True(q.MeetsRequirements);
            Assert.Equal("green_plus", q.AttachmentImage);
            // One makes a root cause optional, which already meets the requirements and gives the
            // blue icon.
            var optional = Answered(One);
            Assert.True(optional.IsRootCauseOptional && !optional.IsRootCauseRequired && optional.MeetsRequirements);
            Assert.Equal("blue_plus", optional.AttachmentImage);

            // The section answered with Zero is incomplete, so upload is refused and the
            // incomplete message shows. The lower-case "y" in AllowUnansweredQuestions still
            // allows upload.
            var audit = Audit("standard", false, Section(0, Two), Section(0, Zero));
            Assert.False(audit.Template.Sections[0].IsNotComplete);
            Assert.True(audit.Template.Sections[1].IsNotComplete);
            Assert.False(audit.CanUpload);
            Assert.True(audit.ShowIncomplete);
            AppSettings.Configuration.AllowUnansweredQuestions = "y";
            Assert.True(audit.CanUpload);
        }

        [Fact]
        public void LoadForUploadMarksNAAndUnansweredAndCountsAttachments()
        {
            Database();
            // NADefault is the text an N/A answer takes in the upload.
            var t = new template { TemplateId = 7, NADefault = "N" };
            t.Save();
            var audit = new audit { TemplateId = 7 };
            audit.Save();
            // The N/A marker is stored as the answer's string value. The empty answer stands for
            // an unanswered question.
            var na = new answered_question { AuditId = audit.id, QuestionId = "a", Answer = (int.MinValue + 1).ToString() };
            na.Save();
            new answered_question { AuditId = audit.id, QuestionId = "b", Answer = "" }.Save();
            // The attachment is counted although no file exists at its url.
            new attachment { AnsweredQuestionId = na.id, Url = "missing.jpg" }.Save();
            audit.LoadForUpload();
            // For upload, N/A becomes NADefault and an empty answer becomes "X". Template stays
            // unloaded.
            Assert.Equal("N", audit.Questions.Single(q => q.QuestionId == "a").Answer);
            Assert.Equal("X", audit.Questions.Single(q => q.QuestionId == "b").Answer);
            Assert.Equal(1, audit.AttachmentCount);
            Assert.Null(audit.Template);

            // An N/A answer saved again after loading (a comment, say) is still N/A next time.
            var answers = new List<answer> { NA, Zero };
            // Load resolves the stored value against the answer list. Saving after Load must keep
            // the N/A value, so a fresh load finds the same NA instance.
            var loaded = AppSettings.Database.Find<answered_question>(na.id);
            loaded.Load(answers);
            loaded.Comment = "not fitted";
            loaded.Save();
            var again = AppSettings.Database.Find<answered_question>(na.id);
            again.Load(answers);
            Assert.Same(NA, again.CurrentAnswer);
        }

        [Fact]
        public void RootCauseLinksItsPrimaryAndSecondary()
        {
            // Setting Primary keeps secondary id 11, which belongs to it, and shows the secondary
            // picker.
            var training = new root_cause_primary { RootCauseId = 1, RootCauseSecondary = { new root_cause_secondary { RootCauseId = 11 } } };
            var rc = new root_cause { RootCauseSecondary = 11 };
            rc.Primary = training;
            Assert.Equal((1, 11), (rc.RootCausePrimary, rc.RootCauseSecondary));
            Assert.True(rc.ShowSecondary);
            rc.Secondary = training.RootCauseSecondary[0];
            // A primary without that secondary resets the secondary id to 0 and clears Secondary.
            rc.Primary = new root_cause_primary { RootCauseId = 2 };
            Assert.Equal((2, 0), (rc.RootCausePrimary, rc.RootCauseSecondary));
            Assert.Null(rc.Secondary);
            Assert.False(rc.ShowSecondary);
        }

        [Fact]
        public void ImageTypeComesFromTheLeadingBytes()
        {
            // Views.Section can only be built with the app running, so it is made inside Host.Run
            // after start-up.
            Support.StartApp();
            Support.Page<LoginUsername>();
            var section = Host.Run(() =>
            {
                Database();
                var t = new template();
                t.Sections.Add(new section());
                return new Views.Section(new audit { Template = t }, 0);
            });
            Assert.Equal(".jpg", section.Extension(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0, 0, 0 }));
            Assert.Equal(".png", section.Extension(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }));
            Assert.Equal(".gif", section.Extension(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 0, 0 }));
            Assert.Equal(".bmp", section.Extension(new byte[] { 0x42, 0x4D, 0, 0, 0, 0, 0, 0 }));
            // Leading bytes that match no known format give an empty extension.
            Assert.Equal("", section.Extension(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
        }

        [Fact]
        public void DueDatesReadBackAndFallBack()
        {
            // ActionDue round-trips through the sortable ActionDueDate string. A string that
            // doesn't parse, such as "14", falls back to the current time, checked within a
            // minute.
            var due = new DateTime(2027, 3, 5, 14, 7, 9);
            var a = new action { ActionDue = due };
            Assert.Equal("2027-03-05T14:07:09", a.ActionDueDate);
            Assert.Equal(due, a.ActionDue);
            a.ActionDueDate = "14";
            Assert.True((a.ActionDue - DateTime.Now).Duration() < TimeSpan.FromMinutes(1));
            var o = new observation { ActionDueDate = "2027-03-05" };
            // FormattedActionDue puts the day first, and shows N/A for text that isn't a date.
            Assert.Equal("05/03/2027", o.FormattedActionDue);
            o.ActionDueDate = "soon";
            Assert.Equal("N/A", o.FormattedActionDue);
        }

        [Fact]
        public async Task ApiMapsErrorBodiesUnauthorisedAndNoConnection()
        {
            Database();
            Support.StartService();
            // Settings asked for before sign-in come back unauthorised.
            Assert.Equal(MResultStatus.UNAUTHORISED, (await Api.GetSettings()).status);
            // An unknown name maps the error body to ERROR with its message. The password error
            // maps to UNAUTHORISED with its text.
            var unknown = await UserManager.CheckUsernameAsync("nobody", new device_info { brand = "x", model = "m" });
            Assert.Equal(MResultStatus.ERROR, unknown.status);
            Assert.Equal("No user found with that username or email address", unknown.data);
            Assert.Equal(MResultStatus.SUCCESS, (await UserManager.CheckUsernameAsync("alice", new device_info { brand = "apple", name = "pad" })).status);
            var wrong = await UserManager.CheckPasswordAsync("nope");
            Assert.Equal((MResultStatus.UNAUTHORISED, (object)"Password incorrect"), (wrong.status, wrong.data));
            // Asking for a template id the service lacks gives ERROR.
            Assert.Equal(MResultStatus.ERROR, (await Api.GetTemplate(999)).status);
            Support.StopService();
            // With the service stopped, calls report NOCONNECTION instead of throwing.
            Assert.Equal(MResultStatus.NOCONNECTION, (await UserManager.CheckMemInfo("blue")).status);
        }
    }
}

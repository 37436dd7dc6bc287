/*
 * Carries an audit from its first section through answering and Save and Finish to the report
 * overview, then checks scoring, completeness, upload and the pages that follow. Report calls
 * AuditTests.OpenFirstSection and then AnswerAll, which answers every picker page by page until
 * the observations page appears. The choices are picker indexes in question order across all
 * sections. Upload writes the audit JSON and its images to Support.OutDir, and the tests read
 * those files back. Stopping and restarting the service with Support shows how a failed upload and
 * an expired session are handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelneVik.FormsHost;
using WelneVik.Library;
using WelneVik.Library.Models;
using WelneVik.Views;
using Xamarin.Forms;
using Xunit;

namespace WelneVik.Tests
{
    /// <summary>Report overview, upload, after upload.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Takes one choice for each picker, in order, across sections. Too few choices throws
        /// IndexOutOfRangeException, and extra ones are ignored.
        /// </summary>
        static void AnswerAll(params int[] choices)
        {
            var index = 0;
            var section = Support.Page<Section>();
            while (true)
            {
                // Only pickers under QuestionStack are answered, one per question on the current
                // section.
                var pickers = Host.Run(() => ((StackLayout)section.FindByName("QuestionStack")).Descendants().OfType<Picker>().ToArray());
                foreach (var picker in pickers)
                {
                    var choice = choices[index++];
                    Host.Run(() => picker.SelectedIndex = choice);
                }
                Driver.Click("Next Section");
                // The check comes before the wait because the last Next Section opens Observations
                // rather than another Section.
                if (Host.Run(() => Host.Shown is Observations))
                    break;
                // Waits for a different page so that Support.Page doesn't return the section just
                // answered.
                Host.WaitFor(() => Host.Shown != section, "next section");
                section = Support.Page<Section>();
            }
        }

        /// <summary>A weighted safety audit with the given answers (picker indexes), on its overview.</summary>
        static Overview Report(params int[] choices)
        {
            AuditTests.OpenFirstSection();
            AnswerAll(choices);
            Driver.Click("Save and Finish");
            return Support.Page<Overview>();
        }

        [Fact]
        public void CompleteAuditScoresAndBecomesUnsubmitted()
        {
            // Fire Safety: both compliant; Housekeeping: compliant and N/A.
            var page = Report(3, 3, 3, 0);
            var audit = Host.Run(() => page.model.CurrentAudit);
            var full = string.Format("{0:P2}", 1.0);
            Assert.Equal(full, audit.Template.DisplayScore);
            Assert.Equal("Good", audit.Template.CurrentScore.ScoreTitle);
            Assert.Equal(new[] { full, full }, audit.Template.Sections.Select(s => s.DisplayScore));
            // A complete audit saved with Save and Finish moves to Unsubmitted and offers Upload.
            Assert.Equal(AuditStatus.Unsubmitted, Host.Run(() => AppSettings.Database.Table<audit>().Single(a => !a.planned).Status));
            Assert.True(Host.Run(() => Driver.Find<Button>("Upload").IsVisible && Driver.Find<Button>("overview_button").IsVisible));
        }

        [Fact]
        public void IncompleteAuditShowsItsMessageAndModifySection()
        {
            // A non-compliant answer with no action or root cause in Housekeeping.
            var page = Report(3, 3, 1, 3);
            Assert.True(Host.Run(() => Driver.Find<Label>("You have incomplete sections on this audit and cannot upload until completed").IsVisible));
            // Driver.Find throws InvalidOperationException when no such button exists, which shows
            // Upload is absent.
            Assert.Throws<InvalidOperationException>(() => Driver.Find<Button>("Upload"));
            Assert.Equal(AuditStatus.Incomplete, Host.Run(() => AppSettings.Database.Table<audit>().Single(a => !a.planned).Status));
            Driver.Click("Modify Section");
            // Modify Section goes straight to the incomplete Housekeeping section.
            Assert.EndsWith("Housekeeping", Support.Page<Section>().Title);
        }

        [Fact]
        public void UploadSendsTheAuditAndItsImagesThenShowsTheReference()
        {
            AuditTests.OpenFirstSection();
            // The environment variable tells the camera which image file to return for Take new
            // photo.
            Environment.SetEnvironmentVariable("WELNEVIK_CAMERA_IMAGE", AuditTests.MakeImage("upload.jpg"));
            var section = Support.Page<Section>();
            // The first answer opens the images action sheet and the second takes a photo. The
            // tapped image is the first one under the questions that has a gesture recognizer.
            Host.Answers.Enqueue("Images (0)");
            Host.Answers.Enqueue("Take new photo");
            Driver.Tap(Host.Run(() => ((StackLayout)section.FindByName("QuestionStack")).Descendants().OfType<Image>().First(i => i.GestureRecognizers.Count > 0)));
            Host.WaitFor(() => AppSettings.Database.Table<attachment>().Count() == 1, "photo saved");
            AnswerAll(3, 3, 3, 3);
            Driver.Click("Save and Finish");
            var page = Support.Page<Overview>();

            // The image viewer opens from a thumbnail and closes again.
            Driver.Tap(Host.Run(() => page.Descendants().OfType<Image>().First(i => i.GetType().Name == "AttachmentImage")));
            Assert.True(Host.Run(() => page.model.ViewImage));
            Driver.Click("Cancel");
            Assert.False(Host.Run(() => page.model.ViewImage));

            Driver.Click("Upload");
            var uploaded = Support.Page<Uploaded>();
            // The uploaded page's binding context is the reference string returned for the upload.
            var reference = Host.Run(() => (string)uploaded.BindingContext);
            Assert.StartsWith("AUD-", reference);
            // The sent audit is stored as reference.json. The location entered when the audit was
            // created appears in it.
            var sent = File.ReadAllText(Path.Combine(Support.OutDir, reference + ".json"));
            Assert.Contains("\"AuditLocation\":\"Yard\"", sent);
            // Each image is stored under the reference and the question id. Exactly one file
            // matches, and it decodes to 1024 by 768.
            var image = Directory.GetFiles(Support.OutDir, reference + "-S101-1-Q1-*").Single();
            using (var stored = SkiaSharp.SKBitmap.Decode(image))
                Assert.Equal((1024, 768), (stored.Width, stored.Height));
            // A successful upload deletes the local audit and its attachments.
            Assert.Equal(0, Host.Run(() => AppSettings.Database.Table<audit>().Count(a => !a.planned)));
            Assert.Equal(0, Host.Run(() => AppSettings.Database.Table<attachment>().Count()));

            // The portal button hands the address to the device and shows the dashboard.
            Driver.Click("Button#1");
            Support.Page<Dashboard>();
            Assert.Contains(Host.OpenedUris, u => u.Host == "www.auditportal.example");
        }

        [Fact]
        public void FailedUploadKeepsTheAuditAndAnExpiredSessionSignsOut()
        {
            Report(3, 3, 3, 3);
            // An unsubmitted audit's report opens from the dashboard.
            Driver.Click("Dashboard");
            var dashboard = Support.Page<Dashboard>();
            Host.WaitFor(() => dashboard.model.UnsubmittedCount == 1 && !dashboard.model.IsRefreshing, "unsubmitted listed");
            Host.Answers.Enqueue("Go to Report");
            // Go to Report on the first entry of the second group (Unsubmitted, after Pending)
            // opens the saved audit's overview.
            Driver.Select("ListView", 0, 1);
            Support.Page<Overview>();
            // With the service stopped, Upload shows the problem dialog and the audit stays
            // Unsubmitted.
            Support.StopService();
            var before = Support.DialogCount;
            Driver.Click("Upload");
            Host.WaitForDialog("There has been a problem uploading this audit", before);
            Assert.Equal(AuditStatus.Unsubmitted, Host.Run(() => AppSettings.Database.Table<audit>().Single(a => !a.planned).Status));

            // After a restart with false, Upload ends in Session Expired and sign-out, but the
            // audit row remains on the device.
            Support.StartService(false);
            Driver.Click("Upload");
            Host.WaitForDialog("Session Expired", before);
            Support.Page<LoginUsername>();
            Assert.Equal(1, Host.Run(() => AppSettings.Database.Table<audit>().Count(a => !a.planned)));
        }

        [Fact]
        public void BackToDashboardAfterUpload()
        {
            Report(3, 3, 3, 3);
            Driver.Click("Upload");
            Support.Page<Uploaded>();
            Driver.Click("Back to Dashboard");
            var dashboard = Support.Page<Dashboard>();
            // After upload nothing is unsubmitted, and the two planned audits are still listed.
            Host.WaitFor(() => dashboard.model.UnsubmittedCount == 0 && dashboard.model.UnstartedCount == 2, "dashboard listed");
        }
    }
}

/*
 * Drives the dashboard and templates pages through Driver clicks, taps and list selections, then
 * checks both the page models and the local database tables. Each test signs in with
 * Support.SignIn. That fills the service data holding the account's planned audits and its
 * templates. Support.EditData changes this data between refreshes. Reads of page models and tables
 * go through Host.Run. Host.WaitFor polls a condition until the asynchronous sync or download
 * behind a click has finished, and only then do the assertions run. Queued Host.Answers reply in
 * order to the action sheets and confirmations a selection opens.
 */
using System.Linq;
using System.Text.Json.Nodes;
using WelneVik.Controls;
using WelneVik.FormsHost;
using WelneVik.Library;
using WelneVik.Library.Models;
using WelneVik.Views;
using Xamarin.Forms;
using Xunit;

namespace WelneVik.Tests
{
    /// <summary>Dashboard, planned audits, templates.</summary>
    public class DashboardTemplatesTests
    {
        /// <summary>
        /// Turns each dashboard group into "Heading:Count" so that group order and sizes compare in
        /// one assertion. With no groups it yields an empty array.
        /// </summary>
        static string[] Groups(Dashboard page) => Host.Run(() => page.model.Items.Select(g => g.Heading + ":" + g.Count).ToArray());

        /// <summary>
        /// Uses a prefix match so the status may carry extra text. It also waits for IsRefreshing
        /// to clear, so a refresh still running can't pass the wait early.
        /// </summary>
        static void WaitStatus(Dashboard page, string text) => Host.WaitFor(() => page.model.StatusMessage.StartsWith(text) && !page.model.IsRefreshing, text);

        [Fact]
        public void DashboardGroupsThisAccountsAuditsByStatus()
        {
            Support.SignIn();
            var page = Support.Page<Dashboard>();
            // Waits for the sync to store the two planned audits from the sign-in data before any
            // local audits are added.
            Host.WaitFor(() => page.model.UnstartedCount == 2, "two planned audits");
            Host.Run(() =>
            {
                // Two audits belong to the signed-in account and one to another account. The last
                // must not appear in any group or in the total.
                new audit { AccountId = "ACME", TemplateId = 201, Status = AuditStatus.Incomplete }.Save();
                new audit { AccountId = "ACME", TemplateId = 201, Status = AuditStatus.Unsubmitted }.Save();
                new audit { AccountId = "OTHER", TemplateId = 201, Status = AuditStatus.Incomplete }.Save();
            });
            // Clicking Dashboard reloads the list, and the shown page is fetched again before
            // waiting on its model.
            Driver.Click("Dashboard");
            page = Support.Page<Dashboard>();
            Host.WaitFor(() => page.model.IncompleteCount == 1, "incomplete counted");
            // Shows the group order Pending, Incomplete, Unsubmitted. The total 2 + 1 + 1 = 4
            // matches the status message, and the other account's audit is left out.
            Assert.Equal(new[] { "Pending:2", "Incomplete:1", "Unsubmitted:1" }, Groups(page));
            Assert.Equal("4 Audits found.", Host.Run(() => page.model.StatusMessage));
            Assert.True(Host.Run(() => page.model.ShowList));

            Driver.Click("Start New Audit");
            Support.Page<Templates>();
        }

        [Fact]
        public void WithNoAuditsLetsGetStartedOpensTemplates()
        {
            // Empties the planned audits before sign-in, so the account starts with nothing to
            // list.
            Support.SignIn(edit: d => d["plannedAudits"] = new JsonArray());
            var page = Support.Page<Dashboard>();
            // An exact match on the zero message, plus the end of refreshing, shows that the sync
            // finished with nothing found.
            Host.WaitFor(() => page.model.StatusMessage == "0 Audits found." && !page.model.IsRefreshing, "synced");
            Host.WaitFor(() => page.model.ShowStart, "Lets get started");
            Assert.Empty(Groups(page));
            Driver.Tap("Lets get started");
            Support.Page<Templates>();
        }

        [Fact]
        public void PlannedAuditSyncAddsUpdatesAndRemoves()
        {
            Support.SignIn();
            var page = Support.Page<Dashboard>();
            Host.WaitFor(() => page.model.UnstartedCount == 2, "two planned audits");
            // Another account's planned audit on this device is not this account's to remove.
            var other = Host.Run(() =>
            {
                // Saved straight to the database as a planned audit of another account, so the
                // sync below must leave it in place.
                var a = new audit { AccountId = "OTHER", PlannedAuditId = 6001, planned = true };
                a.Save();
                return a;
            });
            Support.EditData(d =>
            {
                var planned = d["plannedAudits"].AsArray();
                // Drops the second planned audit, changes the due date of the first and adds a new
                // one on template 301. The sync must then delete, update and insert one row each.
                planned.RemoveAt(1);
                planned[0]["AuditDueDate"] = "2027-01-15";
                planned.Add(new JsonObject { ["AccountId"] = "ACME", ["PlannedAuditId"] = 5003, ["TemplateId"] = 301, ["AuditDueDate"] = "2027-03-01" });
            });
            // A pull-to-refresh on the list starts the planned-audit sync again.
            Driver.Refresh("ListView");
            Host.WaitFor(() => AppSettings.Database.Table<audit>().Any(a => a.PlannedAuditId == 5003), "new planned audit");
            Assert.Equal(1, Host.Run(() => AppSettings.Database.Table<audit>().Count(a => a.id == other.id)));
            var audits = Host.Run(() => AppSettings.Database.Table<audit>().Where(a => a.id != other.id).ToList());
            // Only the first and the newly added planned audits remain for this account. The one
            // removed from the service data is gone locally.
            Assert.Equal(new long[] { 5001, 5003 }, audits.Select(a => a.PlannedAuditId).OrderBy(i => i));
            Assert.Equal("2027-01-15", audits.Single(a => a.PlannedAuditId == 5001).AuditDueDate);
            Assert.True(audits.All(a => a.planned && a.AccountId == "ACME" && a.Status == AuditStatus.NotStarted));
            // The title of the new planned audit comes from template 301 in the template data, not
            // from the planned-audit entry, which carries only the id.
            Assert.Equal("Vehicle Points Check", audits.Single(a => a.PlannedAuditId == 5003).TemplateTitle);

            // With the service stopped, a refresh ends in the offline status instead of an error
            // dialog.
            Support.StopService();
            Driver.Refresh("ListView");
            WaitStatus(page, "You are currently working offline.");

            // Counting dialogs first lets WaitForDialog look only at dialogs raised after this
            // point.
            var before = Support.DialogCount;
            // After a restart with false, the next refresh raises Session Expired and returns to
            // the username page.
            Support.StartService(false);
            Driver.Refresh("ListView");
            Host.WaitForDialog("Session Expired", before);
            Support.Page<LoginUsername>();
        }

        [Fact]
        public void DashboardOptionsStartDownloadingTheTemplateOrDeleteAnAudit()
        {
            Support.SignIn();
            var page = Support.Page<Dashboard>();
            Host.WaitFor(() => page.model.UnstartedCount == 2, "two planned audits");
            // The first queued answer picks from the action sheet and the second confirms.
            // Selecting (0, 0) opens the first pending audit.
            Host.Answers.Enqueue("Start Audit");
            Host.Answers.Enqueue("Yes");
            Driver.Select("ListView", 0, 0);
            var create = Support.Page<CreateAudit>();
            Assert.Equal(201, Host.Run(() => create.CurrentAudit.TemplateId));
            // Starting the planned audit downloads its template, so the stored template row is
            // marked as downloaded.
            Assert.True(Host.Run(() => AppSettings.Database.Table<template>().Single(t => t.TemplateId == 201).Downloaded));
            // Template 201 has sections plus questions adding up to 5, which shows the whole
            // structure was loaded into the new audit.
            Assert.Equal(5, Host.Run(() => create.CurrentAudit.Template.Sections.Sum(s => s.Questions.Count) + create.CurrentAudit.Template.Sections.Count));

            // An audit of this account's own, with an answer, is deleted with its answers, and so
            // is one whose template row is gone.
            var own = Host.Run(() => new[] { 201, 999 }.Select(templateId =>
            {
                // One audit uses template 201 and one uses 999, which has no template row. Each
                // gets one answer so that answer clean-up is checked as well.
                var a = new audit { AccountId = "ACME", TemplateId = templateId, Status = AuditStatus.Incomplete };
                a.Save();
                new answered_question { AuditId = a.id, QuestionId = "S201-1-Q1", Answer = "2" }.Save();
                return a.id;
            }).ToArray());
            Driver.Click("Dashboard");
            page = Support.Page<Dashboard>();
            Host.WaitFor(() => page.model.IncompleteCount == 2, "own audits listed");
            // Each pass deletes the first entry of the second group (Incomplete, since Pending is
            // first) and waits for the count of own audits to fall to left: 1, then 0.
            for (int left = 1; left >= 0; left--)
            {
                Host.Answers.Enqueue("Delete Audit");
                Host.Answers.Enqueue("Yes");
                Driver.Select("ListView", 0, 1);
                Host.WaitFor(() => AppSettings.Database.Table<audit>().Count(a => own.Contains(a.id)) == left, "deleted");
            }
            // Deleting an audit also removes its answered questions, including the one whose
            // template row is missing.
            Assert.Equal(0, Host.Run(() => AppSettings.Database.Table<answered_question>().Count(q => own.Contains(q.AuditId))));
        }

        static template[] Listed(Templates page) => Host.Run(() => page.model.Templates.ToArray());

        [Fact]
        public void TemplatesListSortsAndFlagsAPublishedUpdate()
        {
            Support.SignIn();
            Driver.Click("Start New Audit");
            var page = Support.Page<Templates>();
            // Three templates are listed, sorted by title ascending by default.
            Host.WaitFor(() => page.model.Templates.Count == 3 && !page.model.IsRefreshing, "templates listed");
            Assert.Equal(new[] { "Kitchen Hygiene Check", "Site Safety Inspection", "Vehicle Points Check" }, Listed(page).Select(t => t.TemplateTitle));
            // The second button reverses the sort. A second click restores the ascending order.
            Driver.Click("Button#2");
            Assert.Equal("Vehicle Points Check", Listed(page).First().TemplateTitle);
            Driver.Click("Button#2");
            Assert.Equal("Kitchen Hygiene Check", Listed(page).First().TemplateTitle);

            // Downloads a template by its object button, which avoids the selection's confirmation
            // dialog.
            Driver.Click("ObjectButton#2");
            Host.WaitFor(() => page.model.StatusMessage == "Template Downloaded", "downloaded");
            Support.EditData(d =>
            {
                // A copy of template 101 is published as 102 with a new title. It keeps the
                // MasterId of 101, so it counts as a newer version of the same master.
                var newer = d["templates"].AsArray().OfType<JsonObject>().Single(t => (int)t["TemplateId"] == 101).DeepClone();
                newer["TemplateId"] = 102;
                newer["TemplateTitle"] = "Site Safety Inspection v2";
                d["templates"].AsArray().Add(newer);
            });
            // The first button refreshes the template list from the service. This is where a newer
            // version is noticed.
            Driver.Click("Button#1");
            Host.WaitFor(() => AppSettings.Database.Table<template>().Any(t => t.TemplateId == 101 && t.HasUpdate), "update flagged");
            var old = Host.Run(() => AppSettings.Database.Table<template>().Single(t => t.TemplateId == 101));
            // The old row records which template id replaces it. The listed entry for master 100
            // shows the update icon.
            Assert.Equal(102, old.UpdateTemplateId);
            Assert.Equal("update_template_icon", Listed(page).Single(t => t.MasterId == 100).DownloadImage);
        }

        [Fact]
        public void TemplateDownloadUpdateAndRemoval()
        {
            Support.SignIn();
            Driver.Click("Start New Audit");
            var page = Support.Page<Templates>();
            Host.WaitFor(() => page.model.Templates.Count == 3, "templates listed");
            Host.Answers.Enqueue("Yes");
            // Selects the second listed template, Site Safety Inspection, and answers Yes to
            // download it.
            Driver.Select("ListView", 1);
            Host.WaitFor(() => page.model.StatusMessage == "Template Downloaded", "downloaded");
            var stored = Host.Run(() =>
            {
                var t = AppSettings.Database.Table<template>().Single(x => x.TemplateId == 101);
                // Load fills the sections, questions, answers and score bands that the assertions
                // below read.
                t.Load();
                return t;
            });
            Assert.True(stored.Downloaded);
            Assert.Equal(new[] { "Fire Safety", "Housekeeping" }, stored.Sections.Select(s => s.SectionTitle));
            Assert.Equal(4, stored.Sections.Sum(s => s.Questions.Count));
            // N/A comes first, ahead of the three answer choices stored for the template.
            Assert.Equal(new[] { "N/A", "Non-compliant", "Partly compliant", "Compliant" }, stored.Answers.Select(a => a.AnswerTitle));
            Assert.Equal(3, stored.Scores.Count);

            Support.EditData(d =>
            {
                var newer = d["templates"].AsArray().OfType<JsonObject>().Single(t => (int)t["TemplateId"] == 101).DeepClone();
                newer["TemplateId"] = 102;
                d["templates"].AsArray().Add(newer);
            });
            Driver.Click("Button#1");
            Host.WaitFor(() => page.model.Templates.Any(t => t.HasUpdate), "update flagged");
            Host.Answers.Enqueue("Yes");
            // Selecting the flagged template again with Yes replaces it with version 102.
            Driver.Select("ListView", 1);
            Host.WaitFor(() => page.model.StatusMessage == "Template Updated", "updated");
            // Both versions stay as rows. The old one loses its update flag, the new one is
            // downloaded, and the list shows only 102 for master 100.
            var rows = Host.Run(() => AppSettings.Database.Table<template>().Where(t => t.MasterId == 100).ToList());
            Assert.Equal(2, rows.Count);
            Assert.False(rows.Single(t => t.TemplateId == 101).HasUpdate);
            Assert.True(rows.Single(t => t.TemplateId == 102).Downloaded);
            Assert.Equal(102, Listed(page).Single(t => t.MasterId == 100).TemplateId);
            // The N/A entry that Load adds is never stored as an answer.
            Assert.Equal(0, Host.Run(() => AppSettings.Database.Table<answer>().Count(a => a.AnswerValue <= int.MinValue + 1)));

            // Removal keeps the template row but clears Downloaded and deletes its sections. The
            // status names the template by its title.
            Host.Answers.Enqueue("Remove Template from Device");
            Driver.Select("ListView", 1);
            Host.WaitFor(() => page.model.StatusMessage.StartsWith("Template 'Site Safety Inspection' removed"), "removed");
            var removed = Host.Run(() => AppSettings.Database.Table<template>().Single(t => t.TemplateId == 102));
            Assert.False(removed.Downloaded);
            Assert.Equal(0, Host.Run(() => AppSettings.Database.Table<section>().Count(s => s.TemplateId == 102)));
        }

        [Fact]
        public void StartingAnAuditFromATemplateOpensCreateAudit()
        {
            Support.SignIn();
            Driver.Click("Start New Audit");
            var page = Support.Page<Templates>();
            Host.WaitFor(() => page.model.Templates.Count == 3, "templates listed");
            // Downloads the first listed template, Kitchen Hygiene Check, so selecting it next
            // offers to start an audit.
            Driver.Click("ObjectButton#1");
            Host.WaitFor(() => page.model.StatusMessage == "Template Downloaded", "downloaded");
            Host.Answers.Enqueue("Start audit with this Template");
            Driver.Select("ListView", 0);
            var create = Support.Page<CreateAudit>();
            // The new audit is the only row that is not planned, so Single finds it among the
            // planned ones.
            var audit = Host.Run(() => AppSettings.Database.Table<audit>().Single(a => !a.planned));
            Assert.Equal("ACME", audit.AccountId);
            Assert.Equal(201, audit.TemplateId);
            // The root page holds the new audit as its current audit, and the Audit Creation
            // button is shown.
            Assert.Equal(audit.id, Host.Run(() => ((RootPage)Host.App.MainPage).CurrentAudit.id));
            Assert.True(Host.Run(() => Driver.Find<Button>("Audit Creation").IsVisible));
        }
    }
}

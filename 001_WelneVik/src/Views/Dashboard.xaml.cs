/*
 * Lists the signed-in account's audits by status through a bound view model, syncs planned audits
 * from the server, and sends a tapped audit to its editor, its report or deletion. OnAppearing
 * sizes the summary circles from the page height and rebuilds the list from the local database. It
 * calls GetPlannedAudits only when the last successful check is over fifteen minutes old.
 * GetPlannedAudits merges the server audits into the database by PlannedAuditId, removes the stale
 * ones and calls RefreshList again. OnItemSelected makes sure the audit's template is stored,
 * through DownloadTemplate if needed, before LoadAudit opens the audit.
 */
using WelneVik;
using WelneVik.Controls;
using WelneVik.Library;
using WelneVik.Library.Helpers;
using WelneVik.Library.Models;
using WelneVik.Models;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ContentPage
    {
        /// <summary>
        /// The page's only binding context; every method reports results by setting properties here
        /// rather than by touching controls.
        /// </summary>
        public DashboardViewModel model = new DashboardViewModel();

        public Dashboard()
        {
            Title = "Dashboard";

            InitializeComponent();

            ToolbarItems.Add(new ToolbarItem("Start New Audit", null, () => {
                
                (Application.Current.MainPage as RootPage).PushPage(new Templates());

            }));



            // Set after InitializeComponent so the XAML bindings resolve against model.
            BindingContext = model;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sizes follow the main page height, each truncated by the int cast: a height of 720
            // gives CircleSize 120 and CircleFont 36.
            var h = Application.Current.MainPage.Height;

            model.CircleSize = (int)(h / 6);

            model.CircleFont = (int)(h / 20);



            // Rebuilt on every appearance, so changes made on pushed pages show when the user
            // comes back.
            RefreshList();

            // DashboardLastCheck is set only after a successful fetch, so a failed or offline
            // fetch is retried on the next appearance. IsRefreshing is set first because
            // GetPlannedAudits is not awaited and clears it when done.
            if (DateTime.Now.AddMinutes(-15) > AppSettings.DashboardLastCheck)
            {
                model.IsRefreshing = true;
                GetPlannedAudits();
            }
        }

        private void Tapped(object sender, EventArgs e)
        {
            (Application.Current.MainPage as RootPage).PushPage(new Templates());
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            string result = "";

            // Works from model.SelectedAudit rather than the event args, so a cleared selection
            // does nothing.
            if (model.SelectedAudit != null)
            {
                audit A = model.SelectedAudit;

                // The row stays highlighted while the menus are open and is reset below whatever
                // was chosen, Cancel included.
                A.BackgroundColor = "#EDEDED";

                // Planned audits never offer Delete, and only Unsubmitted audits offer Go to
                // Report. The first entry reads Continue Audit for every status except NotStarted.
                // For example, an unplanned NotStarted audit gets Start Audit, Delete Audit and
                // Cancel.
                if (A.planned)
                {
                    if (A.Status != AuditStatus.Unsubmitted)
                    {
                        result = await DisplayActionSheet("Please select an option", "", null, new string[] {
                            A.Status == AuditStatus.NotStarted ? "Start Audit" : "Continue Audit",
                            "Cancel"});
                    }
                    else
                    {
                        result = await DisplayActionSheet("Please select an option", "", null, new string[] {
                        A.Status == AuditStatus.NotStarted ? "Start Audit" : "Continue Audit",
                        "Go to Report",
                        "Cancel"});
                    }

                }
                else
                {
                    if (A.Status != AuditStatus.Unsubmitted)
                    {
                        result = await DisplayActionSheet("Please select an option", "", null, new string[] {
                        A.Status == AuditStatus.NotStarted ? "Start Audit" : "Continue Audit",
                        "Delete Audit",
                        "Cancel"});
                    }
                    else
                    {
                        result = await DisplayActionSheet("Please select an option", "", null, new string[] {
                        A.Status == AuditStatus.NotStarted ? "Start Audit" : "Continue Audit",
                        "Go to Report",
                        "Delete Audit",
                        "Cancel"});
                    }
                }


                // All three open choices need the template stored locally. Without a template row,
                // or with one not yet downloaded, DownloadTemplate asks to fetch it and then opens
                // the editor, also for Go to Report.
                if (result == "Start Audit" || result == "Continue Audit" || result == "Go to Report")
                {
                    template t = AppSettings.Database.Table<template>().Where(f => f.TemplateId == A.TemplateId).FirstOrDefault();

                    if (t != null)
                    {
                        if (t.Downloaded == true)
                        {
                            if (result == "Go to Report")
                            {
                                LoadAudit(A, true);
                            }
                            else
                            {
                                LoadAudit(A);
                            }
                        }
                        else
                        {
                            DownloadTemplate(A, t);
                        }
                    }
                    else
                    {
                        DownloadTemplate(A, t);
                    }
                }
                else
                if (result == "Delete Audit")
                {
                    // The cancel label is empty and there is no destroy button, so only an
                    // explicit Yes deletes; any other result leaves the audit.
                    string delete = await DisplayActionSheet("Are you sure you want to delete this audit? All saved answers will be deleted.", "", null, new string[] { "Yes", "No" });

                    if (delete == "Yes")
                    {
                        A.Delete();
                        model.StatusMessage = "Audit deleted.";
                        // Subscribers to this message hear about the deletion before the list is
                        // rebuilt without the audit.
                        MessagingCenter.Send<ContentPage, audit>(this, "delete_audit_dashboard", A);
                        RefreshList();
                    }
                }

                A.BackgroundColor = "#FFFFFF";
                model.SelectedAudit = null;
            }

        }

        /// <summary>
        /// Builds up to three groups for the current account, in the order Pending (NotStarted),
        /// Incomplete and Unsubmitted. An empty group is left out of the list but its count is
        /// still set, and audits with any other status are neither listed nor counted. With 2
        /// pending, 0 incomplete and 1 unsubmitted, the list gets two groups and the message reads
        /// "3 Audits found."
        /// </summary>
        void RefreshList()
        {
            var items = new List<PlannedAuditListItem>();

            PlannedAuditListItem pA = new PlannedAuditListItem();
            pA.Heading = "Pending";
            pA.AddRange(AppSettings.Database.Table<audit>().Where(e => e.Status == AuditStatus.NotStarted && 
            e.AccountId == AppSettings.Settings.accountId));

            if (pA.Count > 0)
            {
                items.Add(pA);
            }

            model.UnstartedCount = pA.Count;

            PlannedAuditListItem iA = new PlannedAuditListItem();
            iA.Heading = "Incomplete";
            iA.AddRange(AppSettings.Database.Table<audit>().Where(e => e.Status == AuditStatus.Incomplete && e.AccountId == AppSettings.Settings.accountId));

            if (iA.Count > 0)
            {
                items.Add(iA);
            }

            model.IncompleteCount = iA.Count;

            PlannedAuditListItem sA = new PlannedAuditListItem();
            sA.Heading = "Unsubmitted";
            sA.AddRange(AppSettings.Database.Table<audit>().Where(e => e.Status == AuditStatus.Unsubmitted && e.AccountId == AppSettings.Settings.accountId));

            if (sA.Count > 0)
            {
                items.Add(sA);
            }

            model.UnsubmittedCount = sA.Count;

            // This query has no account filter, so it counts downloaded templates of all accounts.
            model.TemplateCount = AppSettings.Database.Table<template>().Where(e => e.Downloaded == true).Count();

            model.StatusMessage = (model.UnstartedCount + model.IncompleteCount + model.UnsubmittedCount).ToString() + " Audits found.";

            model.Items = items;

            // ShowList and ShowStart are always set to opposite values: the list when any group
            // exists, otherwise the start prompt.
            if (model.Items.Count > 0)
            {
                model.ShowList = true;
                model.ShowStart = false;
            }
            else
            {
                model.ShowStart = true;
                model.ShowList = false;
            }
        }

        /// <summary>
        /// async void, so callers cannot await it; it clears IsRefreshing itself at the end. The
        /// unauthorised branch returns before that, after replacing the main page with the login
        /// page.
        /// </summary>
        async void GetPlannedAudits()
        {
            try
            {
                MResult result = await Api.GetPlannedAudits();

                if (result.status == MResultStatus.SUCCESS)
                {

                    // Collects every PlannedAuditId in the server reply, used below to find stored
                    // planned audits the server no longer sends.
                    List<long> current_planned = new List<long>();

                    foreach (audit A in (List<audit>)result.data)
                    {
                        // A stored match keeps all its local fields except the template fields,
                        // due date and account copied here. An audit not yet stored is saved as
                        // new and flagged as planned.
                        audit a = AppSettings.Database.Table<audit>().Where(e => e.PlannedAuditId == A.PlannedAuditId).FirstOrDefault();

                        if (a != null)
                        {
                            a.TemplateId = A.TemplateId;
                            a.TemplateModule = A.TemplateModule;
                            a.TemplateTitle = A.TemplateTitle;
                            a.TemplateDescription = A.TemplateDescription;
                            a.AuditDueDate = A.AuditDueDate;
                            a.AccountId = AppSettings.Settings.accountId;

                            a.Save(false);
                        }
                        else
                        {
                            A.AccountId = AppSettings.Settings.accountId;
                            A.planned = true;

                            A.Save(false);
                        }

                        // Both branches add the server's id, which equals the stored row's id when
                        // a match was found.
                        current_planned.Add(A.PlannedAuditId);
                    }

                    //remove deleted planned audits
                    List<audit> to_delete = AppSettings.Database.Table<audit>().Where(e => e.PlannedAuditId > 0 && !current_planned.Contains(e.PlannedAuditId) && e.AccountId == AppSettings.Settings.accountId).ToList();

                    // Any stored audit of this account with a PlannedAuditId above zero that the
                    // server no longer lists is removed here, whatever its progress. An empty server
                    // list therefore deletes every stored planned audit of the account.
                    foreach (audit A in to_delete)
                    {
                        A.Delete();
                    }

                    // Only a successful sync moves the timestamp, which restarts the
                    // fifteen-minute wait in OnAppearing.
                    AppSettings.DashboardLastCheck = DateTime.Now;

                    RefreshList();
                }
                else
                if (result.status == MResultStatus.UNAUTHORISED)
                {
                    await DisplayAlert("Session Expired", "You do not have authorisation to view this data. Please log in again.", "OK");
                    AppSettings.Settings.ClearPersonalData();
                    Application.Current.MainPage = new LoginUsername();
                    return;
                }
                else
                if (result.status == MResultStatus.NOCONNECTION)
                {
                    // Offline, the local list stays as it was and only the message changes.
                    model.StatusMessage = "You are currently working offline. unable to connect to Telvotro.";
                }
                else
                {
                    // For any other status the reply data's text becomes the status message.
                    model.StatusMessage = result.data.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any exception ends up as the status message, and the spinner is still cleared
                // below.
                model.StatusMessage = ex.Message;
            }

            model.IsRefreshing = false;
        }

        void OnListRefresh(object sender, EventArgs e)
        {
            model.IsRefreshing = true;
            // Pull-to-refresh calls the server right away, without the fifteen-minute wait that
            // OnAppearing applies.
            GetPlannedAudits();
        }

        async void OptionsTapped(object sender, EventArgs e)
        {
            ObjectButton btn = ((ObjectButton)sender);
            audit A = (audit)btn.Object;

        }

        /// <summary>
        /// template is null when no local row exists for the audit's TemplateId; the fetched
        /// template is then saved without a carried-over id.
        /// </summary>
        async void DownloadTemplate(audit audit, template template)
        {
            string answer = await DisplayActionSheet("This audit's template is not currently downloaded. Do you want to download it now?", "", null, new string[] { "Yes", "No" });

            if (answer == "Yes")
            {
                try
                {
                    // Reset after success, failure or exception at the end of this branch, but not
                    // when the unauthorised branch returns early.
                    model.IsDownloading = true;
                    model.StatusMessage = "Downloading Template...";
                    MResult result = await Api.GetTemplate(audit.TemplateId);

                    if (result.status == MResultStatus.SUCCESS)
                    {
                        template T = (template)result.data;

                        //restore ID when the editing template
                        if (template != null)
                        {
                            T.id = template.id;
                        }

                        T.Downloaded = true;
                        T.Save();

                        // After a successful download the audit always opens in the editor,
                        // whatever was chosen in the menu.
                        LoadAudit(audit);
                    }
                    else
                    if (result.status == MResultStatus.UNAUTHORISED)
                    {
                        await DisplayAlert("Session Expired", "You do not have authorisation to view this data. Please log in again.", "OK");
                        AppSettings.Settings.ClearPersonalData();
                        Application.Current.MainPage = new LoginUsername();
                        return;
                    }
                    else
                    if (result.status == MResultStatus.NOCONNECTION)
                    {
                        model.StatusMessage = "You are currently working offline. unable to connect to Telvotro.";
                    }
                    else
                    {
                        model.StatusMessage = "Unable to download the template, please retry.";
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions show an alert here, unlike the status message used for failed
                    // server replies.
                    await DisplayAlert("Error", ex.Message, "OK");
                }

                model.IsDownloading = false;
            }
        }

        /// <summary>
        /// LoadForEdit runs before the open_audit message and the push, so subscribers and the new
        /// page both get the audit already loaded. goto_report picks the Overview page; otherwise
        /// CreateAudit is pushed.
        /// </summary>
        void LoadAudit(audit A, bool goto_report = false)
        {
            A.LoadForEdit();

            MessagingCenter.Send<ContentPage, audit>(this, "open_audit", A);

            if (goto_report == true)
                (Application.Current.MainPage as RootPage).PushPage(new Overview(A));
            else
                (Application.Current.MainPage as RootPage).PushPage(new CreateAudit(A));
        }
    }
}

/*
 * Shows the templates linked to the current account and lets the user sync that list with the
 * server, download or update a template, start an audit from it, or remove it from the device.
 * Each time the page appears it rebuilds the list from the local database, and it calls the server
 * through GetTemplatesAsync only if the last successful check is more than 15 minutes old.
 * GetTemplatesAsync rewrites the account's template links and local template rows, and then
 * rebuilds the list. Selecting an item or tapping its download button leads to DownloadTemplate,
 * which fetches the full template and saves it. All status text, busy flags, ordering and the
 * visible list go through the shared model, which is the page's binding context.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WelneVik.Models;
using Plugin.Connectivity;
using WelneVik.Library;
using WelneVik.Library.Models;
using WelneVik.Library.Helpers;
using WelneVik.Controls;

namespace WelneVik.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Templates : ContentPage {
        /// <summary>
        /// Every handler writes into this bound model: the list, the status line, and the
        /// IsRefreshing and IsDownloading flags that drive the spinner and the overlay.
        /// </summary>
        public TemplatesViewModel model = new TemplatesViewModel();

        public Templates() {
            this.Title = "Templates";

            InitializeComponent();

            this.model.AtoZIcon = "a_to_z";

            this.BindingContext = this.model;

            // The cast assumes the app's main page is a RootPage; with any other main page it
            // throws InvalidCastException. The lambda is async but awaits nothing.
            this.ToolbarItems.Add(new ToolbarItem("dashboard", "dashboard", async () => {
                ((RootPage)Application.Current.MainPage).PushPage(new Dashboard());
            }));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The order is reset to ascending on every appearance, so a descending choice made
            // with OrderTap lasts only while the page stays shown.
            this.model.OrderAscending = true;

            this.RefreshList();

            // Example: with the last check at 10:00, appearing at 10:10 gives 9:55, which is not
            // later than 10:00, so there is no sync. Appearing at 10:20 gives 10:05, which is
            // later, so a sync runs. The call is not awaited, so the local list shows first.
            if (System.DateTime.Now.AddMinutes(-15) > AppSettings.TemplatesLastCheck) {
                this.model.IsRefreshing = true;

                this.GetTemplatesAsync();
            }

            this.BindingContext = this.model;
        }

        private void RefreshList()
        {
            // Only templates whose TemplateId has a link row for the configured account are shown.
            // A template row without a link stays in the database but is hidden.
            List<account_template_link> links = AppSettings.Database.Table<account_template_link>().ToList();

            List<int> allowed = links.Where(e => e.AccountId == AppSettings.Configuration.AccountId).Select(e => e.TemplateId).ToList();

            List<template> downloaded = AppSettings.Database.Table<template>().ToList();
            List<template> downloadedFilter = new List<template>(downloaded.Where(e => allowed.Contains(e.TemplateId)));

            // Example: rows with id 3 and id 7 that share MasterId 12 collapse to the one with id
            // 7. An update saved by DownloadTemplate therefore replaces the older version in the
            // list.
            downloadedFilter = downloadedFilter.GroupBy(e => e.MasterId, (key, g) => g.OrderByDescending(f => f.id).First()).ToList();

            if (this.model.OrderAscending) {
                this.model.Templates = downloadedFilter.OrderBy(e => e.TemplateTitle).ToList();
            }
            else {
                this.model.Templates = downloadedFilter.OrderByDescending(e => e.TemplateTitle).ToList();
            }

            // This overwrites any earlier status, so callers that want their own message set it
            // after calling RefreshList.
            this.model.StatusMessage = this.model.Templates.Count + " Templates found.";
        }

        async void OnSelectedItem(object sender, SelectedItemChangedEventArgs e)
        {
            // The handler ends by clearing SelectedTemplate, so a call with nothing selected does
            // nothing.
            if (this.model.SelectedTemplate != null)
            {
                template template = this.model.SelectedTemplate;

                // The row stays highlighted while the action sheet is open, and the colour is
                // reset at the end of every branch.
                template.BackgroundColor = "#EDEDED";

                if (!template.Downloaded)
                {
                    // Only "Yes" acts. "No" or dismissing the sheet goes straight to the reset
                    // below.
                    string action = await this.DisplayActionSheet("You must download the template before you can use it. Would you like to download this template?", "", null, new string[] { "Yes", "No" });

                    switch (action)
                    {
                        case "Yes":
                            // DownloadTemplate is not awaited, so the selection is cleared before
                            // the download finishes.
                            this.DownloadTemplate(template);
                            break;
                    }
                }
                else if ((CrossConnectivity.Current.IsConnected) && (template.HasUpdate))
                {
                    string action = await this.DisplayActionSheet("You must download the template update before you can use it. Would you like to download this template update?", "", null, new string[] { "Yes", "No" });

                    switch (action)
                    {
                        case "Yes":
                            this.DownloadTemplate(template);
                            break;
                    }
                }
                else
                {
                    string action = await this.DisplayActionSheet("Please select an option", "", null, new string[] { "Start audit with this Template", "Remove Template from Device", "Cancel" });
                    switch (action)
                    {
                        case "Start audit with this Template":
                            {
                                audit a = new audit();
                                a.TemplateId = template.TemplateId;
                                a.planned = false;
                                a.AccountId = AppSettings.Settings.accountId;
                                a.TemplateDescription = template.TemplateDescription;
                                a.TemplateModule = template.TemplateModule;
                                a.TemplateTitle = template.TemplateTitle;

                                // The audit is saved, then loaded for editing, and only then
                                // announced. Only receivers already subscribed to "open_audit" get
                                // the message, because CreateAudit is constructed after the send.
                                a.Save(false);

                                a.LoadForEdit();

                                MessagingCenter.Send<ContentPage, audit>(this, "open_audit", a);
                                ((RootPage)Application.Current.MainPage).PushPage(new CreateAudit(a));

                                break;
                            }

                        case "Remove Template from Device":
                            {
                                template.DeleteData();

                                this.RefreshList();
                                // This is set after RefreshList, because RefreshList replaces the
                                // status with the template count.
                                this.model.StatusMessage = "Template '" + template.TemplateTitle + "' removed from device.";

                                break;
                            }
                    }
                }

                template.BackgroundColor = "#FFFFFF";
                this.model.SelectedTemplate = null;
            }
        }

        async void CreateAuditFromTemplate()
        {
        }

        async void GetTemplatesAsync()
        {
            try
            {
                
              var result = await Api.GetTemplates();
                
                if(result.status == MResultStatus.SUCCESS)
                {
                    // All of the account's links are deleted first, and one is re-added for each
                    // server template. After a sync, the visible list therefore matches what the
                    // server returned.
                    List<account_template_link> links = AppSettings.Database.Table<account_template_link>().ToList().Where(e => e.AccountId == AppSettings.Configuration.AccountId).ToList();
                    foreach (account_template_link link in links)
                    {
                        link.Delete();
                    }

                    List<template> res = (List<template>)result.data;
                    foreach (template serverTemplate in res) {
                        // A template already stored under the same TemplateId is left unchanged;
                        // only its link is re-created below.
                        template localTemplate = AppSettings.Database.Table<template>().Where(e => e.TemplateId == serverTemplate.TemplateId).FirstOrDefault();
                        if (localTemplate == null) {
                            List<template> all = AppSettings.Database.Table<template>().Where(e => e.MasterId == serverTemplate.MasterId).ToList();
                            // "Highest" is the last row the query returns for this MasterId. No
                            // ordering is applied.
                            template highest = all.LastOrDefault();
                            // Example: the local version 40 of master 5 is downloaded and the
                            // server returns 45. Row 40 is flagged HasUpdate with UpdateTemplateId
                            // 45 and gets a link. Version 45 gets a link but no local row, so the
                            // list still shows row 40.
                            if ((highest != null) && (serverTemplate.TemplateId > highest.TemplateId)) {
                                if (highest.Downloaded == true) {
                                    highest.HasUpdate = true;
                                    highest.UpdateTemplateId = serverTemplate.TemplateId;
                                    highest.Save();

                                    account_template_link nLink = new account_template_link();
                                    nLink.AccountId = AppSettings.Configuration.AccountId;
                                    nLink.TemplateId = highest.TemplateId;
                                    nLink.Save();
                                }
                                else {
                                    // A newer version of a template that was never downloaded
                                    // simply replaces the old row, and is stored as not yet
                                    // downloaded.
                                    highest.Delete();
                                    serverTemplate.Downloaded = false;
                                    serverTemplate.HasUpdate = false;
                                    serverTemplate.Save();
                                }
                            }
                            else {
                                // A new master, or a TemplateId no higher than the last local one,
                                // is stored as a not-yet-downloaded entry.
                                serverTemplate.Downloaded = false;
                                serverTemplate.Save();
                            }
                        }
                        account_template_link link = new account_template_link();
                        link.AccountId = AppSettings.Configuration.AccountId;
                        link.TemplateId = serverTemplate.TemplateId;
                        link.Save();
                    }

                    this.model.StatusMessage = "Finished with server";
                    // The time is recorded only after a successful sync, so failed attempts are
                    // retried the next time the page appears.
                    AppSettings.TemplatesLastCheck = DateTime.Now;

                    this.RefreshList();
                }
                else if (result.status == MResultStatus.UNAUTHORISED)
                {
                    await DisplayAlert("Session Expired", "You do not have authorisation to view this data. Please log in again.", "OK");
                    // The main page is replaced by the login page. The return skips resetting
                    // IsRefreshing, because this page is no longer shown.
                    AppSettings.Settings.ClearPersonalData();
                    Application.Current.MainPage = new LoginUsername();
                    return;
                }
                else if (result.status == MResultStatus.NOCONNECTION)
                {
                    this.model.StatusMessage = "You are currently working offline. unable to connect to Telvotro.";
                }
                else
                {
                    // For any other status, the result's data is shown as the message.
                    this.model.StatusMessage = result.data.ToString();
                }
            
                // Not reached when an exception is thrown; the catch below stops the
                // pull-to-refresh spinner then.
                this.model.IsRefreshing = false;
            }
            catch (Exception ex)
            {
                this.model.StatusMessage = ex.Message;
                this.model.IsRefreshing = false;

            }
        }

          async void DownloadTemplate(template template)
        {
            template.Load();
            // A template that is downloaded and has no pending update is left as it is, and no
            // busy overlay is shown.
            if ((!template.Downloaded) || (template.HasUpdate))
            {
                this.model.IsDownloading = true;

                try
                {
                    int templateId = template.TemplateId;
                    if (template.HasUpdate)
                    {
                        // An update fetches the newer TemplateId recorded during the sync, not the
                        // local row's own id.
                        templateId = template.UpdateTemplateId;
                        this.model.StatusMessage = "Updating Template...";
                    }
                    else
                    {
                        this.model.StatusMessage = "Downloading Template...";
                    }

                    var result = await Api.GetTemplate(templateId);
                    if (result.status == MResultStatus.SUCCESS)
                    {
                        template downloadedTemplate = (template)result.data;

                        if (!template.HasUpdate)
                        {
                            // A first download reuses the local row's id, so it writes over the
                            // placeholder row. An update is given id 0 rather than the old row's
                            // id, so the old row is not the one written, and RefreshList's
                            // grouping then picks the highest id.
                            downloadedTemplate.id = template.id;
                        }
                        else
                        {
                            downloadedTemplate.id = 0;
                        }
                        // The local MasterId is carried over so that the grouping in RefreshList
                        // keeps both versions under one master.
                        downloadedTemplate.MasterId = template.MasterId;
                        downloadedTemplate.HasDownloaded = true;
                        downloadedTemplate.Save();

                        // Update the list.
                        this.RefreshList();
                        // This is the local object, not the downloaded one. Its HasUpdate flag is
                        // still set here and is cleared only after the new version has been saved.
                        if (template.HasUpdate)
                        {
                            template.HasUpdate = false;
                            template.UpdateTemplateId = 0;
                            template.Save();
                            this.model.StatusMessage = "Template Updated";
                        }
                        else
                        {
                            this.model.StatusMessage = "Template Downloaded";
                        }
                    }
                    else if(result.status == MResultStatus.UNAUTHORISED)
                    {
                        await DisplayAlert("Session Expired", "You do not have authorisation to view this data. Please log in again.", "OK");
                        AppSettings.Settings.ClearPersonalData();
                        Application.Current.MainPage = new LoginUsername();
                        return;
                    }
                    else if (result.status == MResultStatus.NOCONNECTION)
                    {
                        this.model.StatusMessage = "You are currently working offline. unable to connect to Telvotro.";
                    }
                    else
                    {
                        this.model.StatusMessage = "Unable to download the template, please retry.";
                    }
                }
                catch (Exception ex)
                {
                        this.model.StatusMessage = ex.Message;
                }

                // Runs after any status other than UNAUTHORISED, including errors caught
                // above, so the overlay is always hidden except when the page is replaced by the
                // login page.
                this.model.IsDownloading = false;
            }
        }

        /// <summary>
        /// The button carries its list item. The row is read again by id, and nothing happens if it
        /// is no longer in the database.
        /// </summary>
        void DownloadTap(object sender, EventArgs e) {
            ObjectButton button = (ObjectButton)sender;
            template obj = (template)button.Object;

            template temp = AppSettings.Database.Table<template>().Where(f => f.id == obj.id).FirstOrDefault();

            if (temp != null) {
                DownloadTemplate(temp);
            }
        }

        void SyncTap(object sender, EventArgs e)
        {
            // A manual sync skips the 15-minute check in OnAppearing.
            this.model.IsRefreshing = true;
            this.GetTemplatesAsync();
        }

        void OrderTap(object sender, EventArgs e)
        {
            // The ascending flag is flipped and the list rebuilt from the database, so the new
            // order shows at once.
            if (this.model.OrderAscending)
            {
                this.model.OrderAscending = false;
            }
            else
            {
                this.model.OrderAscending = true; 
            }
            this.RefreshList();
        }

        void ListRefresh(object sender, System.EventArgs e)
        {
            // Pull-to-refresh behaves like SyncTap: it sets the spinner, and GetTemplatesAsync
            // clears it.
            this.model.IsRefreshing = true;
            this.GetTemplatesAsync();
        }
    }
}

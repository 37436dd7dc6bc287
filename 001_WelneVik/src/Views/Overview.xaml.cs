/*
 * Shows one audit's summary page and uploads the audit. The constructor loads the audit for
 * editing, scores it, adds a SectionOverview for each template section and binds the page to an
 * OverviewViewModel. While the page is visible, "show_image" messages display an attachment, and
 * CancelImage hides it again. Upload reloads the audit from the database, submits it, stores the
 * returned reference, sends each attachment not yet uploaded and, once none is pending, deletes
 * the local audit and sends "delete_audit".
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelneVik.Library;
using WelneVik.Library.Models;
using WelneVik.Library.Helpers;

using WelneVik.ModalViews;

namespace WelneVik.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Overview : ContentPage
    {
        /// <summary>
        /// Becomes the BindingContext at the end of the constructor, so the XAML bindings read
        /// ShowScore, IsUploading, ViewImage and ImageURL from this instance.
        /// </summary>
        public OverviewViewModel model = new OverviewViewModel();

        public Overview(audit audit)
        {
            this.Title = audit.AuditTitle + " - Overview";
            this.InitializeComponent();
            // The cast requires Application.Current.MainPage to be a RootPage when the item is
            // tapped, or it throws InvalidCastException.
            this.ToolbarItems.Add(new ToolbarItem("dashboard", "dashboard", async () => {
                ((RootPage)Application.Current.MainPage).PushPage(new Dashboard());
            })
            {
                Priority = 0,
                Order = ToolbarItemOrder.Default
            });
            

            // The sections loop below reads Template.Sections only after LoadForEdit and
            // CalculateScore have run on this audit.
            this.model.CurrentAudit = audit;
            this.model.CurrentAudit.LoadForEdit();
            this.model.CurrentAudit.CalculateScore();

            foreach (section sect in this.model.CurrentAudit.Template.Sections)
            {
                SectionOverview so = new SectionOverview(sect);
                SectionStack.Children.Add(so);
            }

            // ShowScore is only ever set to true here, so when the setting is off it keeps the
            // view model's default.
            if(AppSettings.Configuration.DisplayScore)
            {
                model.ShowScore = true;
            }

            // Opening the overview of an uploadable audit marks it Unsubmitted and saves it
            // immediately, without waiting for an upload.
            if (this.model.CurrentAudit.CanUpload)
            {
                this.model.CurrentAudit.Status = AuditStatus.Unsubmitted;
                this.model.CurrentAudit.Save(false);
                // A subscriber receives this only if it subscribes with the same ContentPage and
                // audit type arguments and the same message name.
                MessagingCenter.Send<ContentPage, audit>(this, "open_audit", model.CurrentAudit);//Send back to the audits page to remove from the todo list
            }

            //Set the binding context
            this.BindingContext = this.model;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing means only the visible page
            // reacts, and only to senders typed as ContentView.
            MessagingCenter.Subscribe<ContentView, attachment>(this, "show_image", (s, e) =>
            {
                this.model.ImageURL = e.Url;
                this.model.ViewImage = true;
            });

            // Takes the shorter side of the main page. For example, 1024 by 600 gives 600, so the
            // labels drop to 16, while 800 by 1280 gives 800 and they keep their size.
            double height = Application.Current.MainPage.Height;
            double width = Application.Current.MainPage.Width;
            if (width < height)
            {
                height = width;
            }
            if (height <= 600)
            {
                this.StatusLbl.FontSize = 16;
                this.StatusTextLbl.FontSize = 16;
                this.ScoreTitleLbl.FontSize = 16;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ContentView, attachment>(this, "show_image");
        }

        public async void Upload(object sender, EventArgs e)
        {
            try
            {
                model.IsUploading = true;
                audit audit = AppSettings.Database.Find<audit>(model.CurrentAudit.id);//Get a clean copy of the audit
                // The copy is loaded and its attachments removed before SubmitAudit, so the
                // attachments go separately below.
                audit.LoadForUpload();
                audit.RemoveAttachments();

                //Now send the data
                MResult res = await Api.SubmitAudit(audit);

                if (res.status == MResultStatus.SUCCESS)
                {
                    audit_submit_response resp = (audit_submit_response)res.data;
                    if (!String.IsNullOrEmpty(resp.newAuditRef))
                    {
                        // The audit is loaded again before AuditRef is set, and the attachment
                        // loop reads Questions from that load.
                        audit.LoadForUpload();
                        audit.AuditRef = resp.newAuditRef;
                        audit.Save(false);

                        if (audit.AttachmentCount > 0)
                        {
                            //Upload each attachment
                            foreach (answered_question Q in audit.Questions)
                            {
                                foreach (var att in Q.Attachments)
                                {
                                    // Attachments already marked 1 are skipped, so running Upload
                                    // again retries only those that failed earlier.
                                    if (att.Uploaded == 0)
                                    {

                                        Library.Models.Transfers.SubmitImageModel image = new Library.Models.Transfers.SubmitImageModel();
                                        image.AuditRef = audit.AuditRef;
                                        image.QuestionId = Q.QuestionId;
                                        image.AttachmentTitle = att.AttachmentTitle;
                                        image.AttachmentType = ".jpg";

                                        // Decodes the stored base64, resizes it through the
                                        // platform media service with 1024 and 768 as arguments,
                                        // and re-encodes it. The type is always sent as ".jpg".
                                        byte[] imgbytes = Convert.FromBase64String(att.AttachmentFile);
                                        imgbytes = DependencyService.Get<Controls.IMediaService>().ResizeImage(imgbytes, 1024, 768);
                                        image.AttachmentFile = Convert.ToBase64String(imgbytes);

                                        MResult imageResult = await Api.SubmitImage(image); //Send the image

                                        // A failed image leaves Uploaded at 0 without stopping the
                                        // loop, so the remaining attachments are still tried.
                                        if (imageResult.status == MResultStatus.SUCCESS)
                                        {
                                            att.Uploaded = 1;
                                            att.Save();
                                        }
                                    }
                                }
                            }

                            // Counts pending attachments across all questions. For example, if one
                            // of three fails, the count is 1 and the else branch shows the error.
                            if (audit.Questions.SelectMany(b => b.Attachments).Count(b => b.Uploaded == 0) == 0)
                            {
                                audit.Delete();//This audit is now deleted and we put it into a historical copy
                                audit.UploadSuccessful = true;
                                MessagingCenter.Send<ContentPage, audit>(this, "delete_audit", audit);
                                model.IsUploading = false;
                            }
                            else
                            {
                                //Problem uploading one or more attachments
                                audit.UploadSuccessful = false;
                                await DisplayAlert("Error Uploading Attachments", "1 or more of your attachments failed to upload. Please try uploading again to resubmit the remaining items", "OK");
                                model.IsUploading = false;
                            }

                        }
                        else
                        {
                            //No attachments 
                            audit.Delete();//This audit is now deleted and we put it into a historical copy
                            audit.UploadSuccessful = true;
                            MessagingCenter.Send<ContentPage, audit>(this, "delete_audit", audit);
                            model.IsUploading = false;
                        }
                    }
                    else
                    {
                        // A success status with an empty newAuditRef only clears the busy flag:
                        // nothing is saved or deleted and no alert is shown.
                        model.IsUploading = false;
                    }

                }
                else if (res.status == MResultStatus.UNAUTHORISED)
                {
                    //401 - Unauthorised. Session expired
                    await DisplayAlert("Session Expired", "You do not have authorisation to view this data. Please log in again.", "OK");
                    // Personal data is cleared and the whole MainPage is replaced with the login
                    // page, not pushed onto it.
                    AppSettings.Settings.ClearPersonalData();
                    Application.Current.MainPage = new LoginUsername();
                    model.IsUploading = false;
                }
                else
                {
                    //General error
                    await DisplayAlert("Error", "There has been a problem uploading this audit. This may be due to lack of internet connectivity. Please try again later.", "OK");
                    model.IsUploading = false;
                    // On a general failure the audit stays Unsubmitted and saved, so it is still
                    // offered for upload.
                    audit.Status = AuditStatus.Unsubmitted;
                    audit.Save(false);
                }
            }

            catch (Exception ex)
            {
                // Attachments marked uploaded before the exception stay marked, so a later Upload
                // resends only the rest.
                await DisplayAlert("Error", ex.Message, "OK");
                model.IsUploading = false;
            }
        }

        /// <summary>
        /// Clearing ViewImage and ImageURL undoes the "show_image" handler set in OnAppearing.
        /// </summary>
        private void CancelImage(object sender, EventArgs e)
        {
            this.model.ViewImage = false;
            this.model.ImageURL = "";
        }




    }
}

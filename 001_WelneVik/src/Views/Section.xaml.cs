/*
 * Shows one section of an audit's template as a page with one Question view per question, and
 * moves between sections, the audit form and the observations list through the RootPage. While the
 * page is visible it listens on MessagingCenter for taps raised by its child views, and opens
 * modal editors for comments, actions, root causes and images. The images choice copies a camera
 * or picked photo into local storage, writes a thumbnail, and saves an attachment record for the
 * question's answer. Three flags tie this together: processing lets only one handler open a modal
 * at a time, and SavingImage and Appeared put off rebuilding the question list until a photo has
 * been saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneVik.Library;
using WelneVik.Library.Models;
using PCLStorage;
using Plugin.Media;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelneVik.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Section : ContentPage
    {
        /// <summary>
        /// The audit being filled in; its id keys answers, observations and section navigation.
        /// </summary>
        public audit CurrentAudit;
        /// <summary>
        /// Zero-based index into CurrentAudit.Template.Sections; it picks which section this page
        /// shows and which neighbours the arrows open.
        /// </summary>
        public int CurrentSectionIndex;

        public SectionViewModel model = new SectionViewModel();

        /// <summary>
        /// Forces the next OnAppearing to rebuild the questions even while an image is being saved;
        /// it starts true so the first appearance always builds the list, and the "update" message
        /// sets it again.
        /// </summary>
        private bool NeedsUpdating = true;

        /// <summary>
        /// True from the moment the images option is chosen until the save finishes or fails; while
        /// it is set, OnAppearing skips the rebuild.
        /// </summary>
        private bool SavingImage;
        /// <summary>
        /// Records that OnAppearing ran and skipped its rebuild during an image save, so the save
        /// can run OnAppearing again once the new attachment exists.
        /// </summary>
        private bool Appeared;
        /// <summary>
        /// Blocks a second tap from opening another modal while one is being shown; OnAppearing and
        /// some handler paths clear it.
        /// </summary>
        private bool processing;

		public Section(audit audit, int section_index)
		{
			InitializeComponent ();
            CurrentSectionIndex = section_index;
            CurrentAudit = audit;
            // Each question's answer is expanded or collapsed through the shared template objects,
            // so every question starts collapsed when the page is created.
            model.Section = audit.Template.Sections[section_index];

            foreach (var question in model.Section.Questions)
            {
                question.QuestionAnswer.IsExpanded = false;
            }

            this.Title = audit.AuditTitle + " - "+ model.Section.SectionTitle;

            this.BindingContext = model;

            this.ToolbarItems.Add(new ToolbarItem("Add Observation", null, async () =>
            {
                // The new observation is tied only to the audit, not to this section or to any
                // question.
                var o = new observation();
                o.AuditId = CurrentAudit.id;
                await Navigation.PushModalAsync(new ModalViews.AddObservation(o));
            }, ToolbarItemOrder.Default, 0));


            this.ToolbarItems.Add(new ToolbarItem("dashboard", "dashboard", () =>
            {
                var rootPage = (RootPage)(Application.Current.MainPage);

                rootPage.PushPage(new Dashboard());
                }, ToolbarItemOrder.Default, 0));
        }

       
        protected override void OnAppearing()
        {
            base.OnAppearing();

            processing = false;

            // The list is rebuilt unless an image save is in progress and no update was asked for.
            // For example, if SavingImage is true and NeedsUpdating is false, the rebuild is
            // skipped and Appeared is set instead.
            if (!SavingImage || NeedsUpdating)
            {
                QuestionStack.Children.Clear();
                foreach (var question in model.Section.Questions)
                {
                    // Answers are reloaded for this audit before each view is built, so edits made
                    // in the modals show once the page appears again.
                    question.LoadQuestionAnswer(CurrentAudit.id, CurrentAudit.Template.Answers, true);
                    Question q = new Question(question, CurrentAudit.Template.Answers);
                    QuestionStack.Children.Add(q);
                }

                NeedsUpdating = false;
            }
            else
            {
                Appeared = true;
            }

            // Subscriptions are removed in OnDisappearing and added again here, so each appearance
            // holds exactly one handler per message and hidden pages react to none. The images
            // handler calls OnAppearing again while subscribed, so any old ones go first.
            Unsubscribe();
            SubScribe();

            // "show_obs" is paired with the "hide_obs" sent from OnDisappearing, and the page
            // itself is the sender.
            MessagingCenter.Send<ContentPage>(this, "show_obs");
		}

       
        protected void SubScribe()
        {
            MessagingCenter.Subscribe<ContentView, ContentView>(this, "elsewhere_tap", async (s, e) =>
            {
                // Each sheet compares the text of the button that was pressed; an empty cancel
                // label and a null destruction button leave only the named choices.
                var action = await DisplayActionSheet("Would you like to remove 'Action assigned elsewhere' from this question?", "", null, "Yes", "No");

                if(action == "Yes")
                {
                    ((Question)e).CurrentQuestion.QuestionAnswer.ActionIsAssignedElsehwere = false;
                    ((Question)e).CurrentQuestion.QuestionAnswer.Save();
                }
            });

            MessagingCenter.Subscribe<ContentPage>(this, "update", (s) =>
            {
                // The flag only takes effect on the next OnAppearing.
                NeedsUpdating = true;
            });


            MessagingCenter.Subscribe<ContentView, Controls.AttachmentImage>(this, "delete_image", async (s, e) =>
            {
                var action = await DisplayActionSheet("Are you sure you want to delete this image?", "", null, "Yes", "No");

                if (action == "Yes")
                {
                    // The record is deleted before the view is removed. The cast assumes the image
                    // view sits directly in a StackLayout.
                    e.Attachment.Delete();
                    ((StackLayout)e.Parent).Children.Remove(e);

                }
            });

            MessagingCenter.Subscribe<ContentView, attachment>(this, "image", async (sender, arg) =>
            {
                // Unlike the other handlers, this one leaves processing set after pushing the
                // modal, until OnAppearing clears it.
                if (processing) { return; }

                processing = true;
                await Navigation.PushModalAsync(new ModalViews.QuestionImages(arg));
             });

            MessagingCenter.Subscribe<ContentView, question>(this, "comments", async (sender, arg) =>
            {
                if (processing) { return; }

                processing = true;
                await Navigation.PushModalAsync(new ModalViews.QuestionComment(arg));
                // PushModalAsync completes once the modal is shown, so the flag is cleared then
                // and not when the modal closes.
                processing = false;
            });

            MessagingCenter.Subscribe<ContentView, question>(this, "actions", async (sender, arg) =>
            {
                if (processing) { return; }

                processing = true;

                // The labels carry live counts, for example "Actions (2) - (Required)", and the
                // sheet's result is matched against these same strings below.
                var actions = "Actions (" + arg.QuestionAnswer.Actions.Count + ")";
                if (arg.QuestionAnswer.IsActionRequired)
                {
                    actions += " - (Required)";
                }

                var root_cause = "Root Cause (" + arg.QuestionAnswer.RootCause.Count + ")";
                if (arg.QuestionAnswer.IsRootCauseRequired)
                {
                    root_cause += " - (Required)";
                }
                else if (arg.QuestionAnswer.IsRootCauseOptional)
                {
                    root_cause += " - (Optional)";
                }

                var images = "Images (" + arg.QuestionAnswer.Attachments.Count + ")";

                var action = await DisplayActionSheet("Please select an action", "", null, "Comments", actions, root_cause, images, "Cancel");
                if (action == "Comments")
                {

                    // The comments, actions and root-cause branches leave processing set; the next
                    // OnAppearing resets it.
                    await Navigation.PushModalAsync(new ModalViews.QuestionComment(arg));

                }
                else if (action == actions)
                {
                    await Navigation.PushModalAsync(new ModalViews.QuestionActions(arg, null));

                }
                else if (action == root_cause)
                {

                    await Navigation.PushModalAsync(new ModalViews.QuestionRootCause(arg, null));

                }
                else if (action == images)
                {

                    try
                    {
                        SavingImage = true;
                        System.IO.Stream stream = null;
                        action = await DisplayActionSheet("How would you like to attach an image?", "", null, "Take new photo", "Select existing from device");

                        if (action == "Take new photo")
                        {
                            await CrossMedia.Current.Initialize();

                            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                            {
                                await DisplayAlert("", "No Camera", "OK");
                                // Returning here, or after a cancelled photo below, clears
                                // SavingImage and processing in the finally block.
                                return;
                            }


                            // The camera copy goes to the device album under its own GUID name;
                            // the bytes read below are saved again under a different GUID.
                            var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                            {
                                Directory = "QuestionPhotos",
                                Name = "q_" + System.Guid.NewGuid().ToString() + ".jpg",

                                RotateImage = false,
                                SaveToAlbum = true
                            });

                            if (file == null)
                                return;

                            stream = file.GetStream();
                        }
                        else if (action == "Select existing from device")
                        {
                            stream = await DependencyService.Get<Controls.IPicturePicker>().GetImageStreamAsync();

                        }
                        else
                        {
                            // Choosing neither option (dismissing the sheet) ends here; the
                            // finally block clears both flags.
                            return;
                        }

                        if (stream != null)
                        {
                            var _parent = FileSystem.Current.LocalStorage;
                            var folder = await _parent.CreateFolderAsync("q", CreationCollisionOption.OpenIfExists);
                            using (var ms = new System.IO.MemoryStream())
                            {
                                // The whole image is buffered so its first bytes can be sniffed
                                // for a type and the same bytes written twice: once as the full
                                // file and once resized into the thumbnail.
                                stream.CopyTo(ms);
                                stream.Dispose();
                                var barray = ms.ToArray();
                                var ext = Extension(barray);

                                // When Extension finds no known signature it returns an empty
                                // string, so the file gets no suffix and AttachmentType is empty.
                                string filename = "q_" + System.Guid.NewGuid().ToString() + ext;

                                System.IO.File.WriteAllBytes(folder.Path + "/" + filename, barray);

                                var attach = new attachment();
                                attach.AnsweredQuestionId = arg.QuestionAnswer.id;
                                attach.AttachmentTitle = filename;
                                attach.AttachmentType = ext;
                                attach.Url = folder.Path + "/" + filename;

                                // The thumbnail goes into a "th" subfolder of "q", named after the
                                // full file with a "th_" prefix, so the two files can be matched
                                // by name.
                                var thumbnail = DependencyService.Get<Controls.IMediaService>().ResizeImage(barray, 180, 150);

                                var th = await folder.CreateFolderAsync("th", CreationCollisionOption.OpenIfExists);
                                string thfile = "th_" + filename;

                                System.IO.File.WriteAllBytes(th.Path + "/" + thfile, thumbnail);

                                attach.Thumbnail = th.Path + "/" + thfile;

                                // Only once the record is saved does a rebuild show the new image.
                                attach.Save();

                                // Cleared here, before the catch-up OnAppearing, so that call's
                                // rebuild check passes.
                                SavingImage = false;


                                if (Appeared)
                                {
                                    OnAppearing();
                                    Appeared = false;
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, such as a file write, the thumbnail resize, or an image
                        // shorter than the eight bytes Extension reads, ends here with an alert
                        // and nothing is saved.
                        await DisplayAlert("Error", "Failed to save photo, reason: " + ex.Message, "OK");

                    }
                    finally
                    {
                        SavingImage = false;
                        processing = false;
                    }


                }
                else
                {
                    // Cancel or a dismissed sheet releases the lock at once, since no modal
                    // opened.
                    processing = false;

                }

            });
        }

        /// <summary>
        /// Guesses an image type from its leading bytes and returns the extension with its dot, or
        /// an empty string. It reads up to eight bytes as two-digit hex strings and, after each
        /// one, checks whether every byte of some signature is among those read so far; when more
        /// than one matches, jpg is tried first, then png, gif and bmp. For example, FF then D8
        /// matches the jpg list at the second byte. An array shorter than eight bytes with no
        /// earlier match throws IndexOutOfRangeException.
        /// </summary>
        public string Extension(byte[] barray)
        {
            List<string> jpg = new List<string> { "FF", "D8" };
            List<string> bmp = new List<string> { "42", "4D" };
            List<string> gif = new List<string> { "47", "49", "46" };
            List<string> png = new List<string> { "89", "50", "4E", "47", "0D", "0A", "1A", "0A" };
            List<List<string>> imgTypes = new List<List<string>> { jpg, bmp, gif, png };

            List<List<string>> jpgTypes = new List<List<string>> { jpg };

            List<List<string>> pngTypes = new List<List<string>> { png };
            List<List<string>> bmpTypes = new List<List<string>> { bmp };
            List<List<string>> gifTypes = new List<List<string>> { gif };


            List<string> bytesIterated = new List<string>();

            for (int i = 0; i < 8; i++)
            {
                string bit = barray[i].ToString("X2");
                bytesIterated.Add(bit);

                // Except compares sets, so order and repeats do not count: a signature matches
                // once all of its distinct bytes have shown up anywhere in the prefix.
                bool isImage = imgTypes.Any(img => !img.Except(bytesIterated).Any());
                if (isImage)
                {
                    if (jpgTypes.Any(img => !img.Except(bytesIterated).Any()))
                    {
                        return ".jpg";
                    }
                    else if (pngTypes.Any(img => !img.Except(bytesIterated).Any()))
                    {
                        return ".png";
                    }
                    else if (gifTypes.Any(img => !img.Except(bytesIterated).Any()))
                    {
                        return ".gif";
                    }
                    else if (bmpTypes.Any(img => !img.Except(bytesIterated).Any()))
                    {
                        return ".bmp";
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Each subscription made in SubScribe has a matching call here with the same type
        /// arguments; without a match, a subscription would stay registered.
        /// </summary>
        protected void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<ContentView, ContentView>(this, "elsewhere_tap");
            MessagingCenter.Unsubscribe<ContentView, Controls.AttachmentImage>(this, "delete_image");
            MessagingCenter.Unsubscribe<ContentView, question>(this, "actions");
            MessagingCenter.Unsubscribe<ContentView, question>(this, "comments");
            MessagingCenter.Unsubscribe<ContentView, attachment>(this, "image");

            MessagingCenter.Unsubscribe<ContentPage>(this, "update");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Handlers stop here, so a page under a modal or off screen ignores messages meant for
            // the visible page.
            Unsubscribe();

            MessagingCenter.Send<ContentPage>(this, "hide_obs");
        }

        private void PreviousSection(object sender, EventArgs e)
        {
            // Section zero leads back to the audit's CreateAudit page, and a negative index does
            // nothing. Both branches push a new page through RootPage.
            if(CurrentSectionIndex == 0)
            {
                var rootPage = (RootPage)(Application.Current.MainPage);
                rootPage.PushPage(new CreateAudit(CurrentAudit));
            }
            else if (CurrentSectionIndex > 0)
            {
                var rootPage = (RootPage)(Application.Current.MainPage);

                rootPage.PushPage(new Views.Section(CurrentAudit, CurrentSectionIndex - 1));
            }
        }

        private void NextSection(object sender, EventArgs e)
        {
            // From the last section, Next opens the audit's observations; for example, with three
            // sections, index 2 goes to Observations.
            if (CurrentSectionIndex + 1 == CurrentAudit.Template.Sections.Count())
            {
                var rootPage = (RootPage)(Application.Current.MainPage);
                rootPage.PushPage(new Observations(CurrentAudit));
            }
            else
            {
                var rootPage = (RootPage)(Application.Current.MainPage);
                rootPage.PushPage(new Views.Section(CurrentAudit, CurrentSectionIndex + 1));
            }
        }
    }
}

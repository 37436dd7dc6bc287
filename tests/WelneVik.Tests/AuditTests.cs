using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using WelneVik.FormsHost;
using WelneVik.Library;
using WelneVik.Library.Models;
using WelneVik.Views;
using Xamarin.Forms;
using Xunit;

namespace WelneVik.Tests
{
    /// <summary>Carrying out an audit, and the menu.</summary>
    public class AuditTests
    {
        /// <summary>Signs in, downloads the weighted safety template and starts an audit with it.</summary>
        public static CreateAudit StartAudit()
        {
            Support.SignIn();
            Driver.Click("Start New Audit");
            var templates = Support.Page<Templates>();
            // Waits until all three templates are listed and the refresh has ended, so that the
            // click below acts on the finished list.
            Host.WaitFor(() => templates.model.Templates.Count == 3 && !templates.model.IsRefreshing, "templates listed");
            Driver.Click("ObjectButton#2");
            Host.WaitFor(() => templates.model.StatusMessage == "Template Downloaded", "downloaded");
            // The answer is queued before the selection, because selecting row 1 raises the action
            // sheet whose entry it picks.
            Host.Answers.Enqueue("Start audit with this Template");
            Driver.Select("ListView", 1);
            return Support.Page<CreateAudit>();
        }

        public static Section OpenFirstSection()
        {
            StartAudit();
            // The title comes prefilled from the template, so the location is the only field still
            // needed before Continue leads to the first section.
            Driver.Type("loc_entry", "Yard");
            Driver.Click("Continue");
            return Support.Page<Section>();
        }

        /// <summary>
        /// Collects the Views.Question controls among the QuestionStack children in their order, so
        /// index 0 is the section's first question.
        /// </summary>
        static Views.Question[] Questions(Section page) => Host.Run(() => ((StackLayout)page.FindByName("QuestionStack")).Children.OfType<Views.Question>().ToArray());

        /// <summary>
        /// Single throws unless exactly one answered_question row has this id, so a missing or
        /// duplicated row fails the test here.
        /// </summary>
        static answered_question Stored(string questionId) => Host.Run(() => AppSettings.Database.Table<answered_question>().Single(q => q.QuestionId == questionId));

        /// <summary>Taps a question's plus icon and picks an entry of its action sheet.</summary>
        static void Options(Section page, int question, params string[] choices)
        {
            // Each choice is queued in order before the tap on the plus icon. A second choice
            // answers the sheet that the first one opens, as with Images (0) followed by Select
            // existing from device.
            foreach (var choice in choices)
                Host.Answers.Enqueue(choice);
            // The plus icon is the first Image in the question that carries a gesture recognizer.
            Driver.Tap(Host.Run(() => Questions(page)[question].Descendants().OfType<Image>().First(i => i.GestureRecognizers.Count > 0)));
        }

        /// <summary>
        /// Sets SelectedIndex directly instead of going through Driver. The items are N/A,
        /// Non-compliant, Partly compliant and Compliant, and the tests expect index 1 to be stored
        /// as "0" and index 3 as "2", one less than the index.
        /// </summary>
        static void Answer(Section page, int question, int index) => Host.Run(() => Questions(page)[question].Descendants().OfType<Picker>().First().SelectedIndex = index);

        /// <summary>
        /// Gives the file name of the question's plus icon, which in these tests is blue_plus,
        /// red_plus or green_plus.
        /// </summary>
        static string Icon(Section page, int question) => Host.Run(() => Questions(page)[question].CurrentQuestion.QuestionAnswer.AttachmentImage);

        /// <summary>
        /// The section being shown again is how the tests know that a modal has been saved, deleted
        /// or cancelled.
        /// </summary>
        static void Refreshed(Section page) => Host.WaitFor(() => Host.Shown == page, "back on the section");

        /// <summary>
        /// Picks whichever image shows expand or collapse, so one tap toggles the question's
        /// expanded state.
        /// </summary>
        static void Expand(Section page, int question) => Driver.Tap(Host.Run(() => Questions(page)[question].Descendants().OfType<Image>()
            .First(i => i.Source is FileImageSource file && (file.File == "expand" || file.File == "collapse"))));

        [Fact]
        public void CreateAuditRequiresTitleAndLocationThenOpensTheFirstSection()
        {
            var page = StartAudit();
            Assert.Equal("Site Safety Inspection", Host.Run(() => Driver.Find<Entry>("title_entry").Text));
            Assert.Equal(CreateAudit.DescriptionPlaceholder, Host.Run(() => Driver.Find<Editor>("description_editor").Text));
            // Clearing the prefilled title brings the title error first, and once a title is given
            // the location error follows, so the title is checked before the location.
            Driver.Type("title_entry", "");
            Driver.Click("Continue");
            Support.WaitText("error_message", "Title is a required field.");
            Driver.Type("title_entry", "Yard check");
            Driver.Click("Continue");
            Support.WaitText("error_message", "Location is a required field.");
            Driver.Type("loc_entry", "Yard");
            Driver.Click("Continue");
            var section = Support.Page<Section>();
            // The section title joins the audit title and the section name with " - ", as in "Yard
            // check - Fire Safety".
            Assert.Equal("Yard check - Fire Safety", Host.Run(() => section.Title));
            // The audit started here is the only row with planned false, which is what Single
            // relies on.
            var audit = Host.Run(() => AppSettings.Database.Table<audit>().Single(a => !a.planned));
            Assert.Equal(AuditStatus.Incomplete, audit.Status);
            // The editor showed DescriptionPlaceholder and was never typed into, yet the stored
            // description is empty, so the placeholder text is not saved.
            Assert.Equal("", audit.AuditDescription);
            Assert.Equal("Yard", audit.AuditLocation);
            Assert.True(Host.Run(() => Driver.Find<Button>("Fire Safety").IsVisible && Driver.Find<Button>("Housekeeping").IsVisible && Driver.Find<Button>("Additional Observations").IsVisible));
        }

        [Fact]
        public void AnswersAreStoredAndTheSectionsLeadOnToObservations()
        {
            var page = OpenFirstSection();
            var pickers = Host.Run(() => Questions(page)[0].Descendants().OfType<Picker>().First());
            // An untouched question starts at index 0, N/A, and shows the blue plus icon.
            Assert.Equal(new[] { "N/A", "Non-compliant", "Partly compliant", "Compliant" }, Host.Run(() => pickers.Items.ToArray()));
            Assert.Equal(0, Host.Run(() => pickers.SelectedIndex));
            Assert.Equal("blue_plus", Icon(page, 0));

            // Non-compliant turns the icon red, while Compliant on the second question leaves it
            // blue; both stored values follow the index minus one rule of Answer.
            Answer(page, 0, 1);
            Assert.Equal("0", Stored("S101-1-Q1").Answer);
            Assert.Equal("red_plus", Icon(page, 0));
            Answer(page, 1, 3);
            Assert.Equal("2", Stored("S101-1-Q2").Answer);
            Assert.Equal("blue_plus", Icon(page, 1));

            // Next Section leads from Fire Safety to Housekeeping, and after the last section it
            // leads to the observations page.
            Driver.Click("Next Section");
            page = Support.Page<Section>();
            Assert.EndsWith("Housekeeping", Host.Run(() => page.Title));
            Driver.Click("Next Section");
            Support.Page<Observations>();

            // Leaving and reopening the audit keeps the answer.
            Driver.Click("Dashboard");
            var dashboard = Support.Page<Dashboard>();
            // Waits for the dashboard to count the single incomplete audit and finish refreshing
            // before the audit is selected.
            Host.WaitFor(() => dashboard.model.IncompleteCount == 1 && !dashboard.model.IsRefreshing, "listed");
            // Continue Audit answers the sheet raised by selecting the audit, which reopens it on
            // the audit creation page.
            Host.Answers.Enqueue("Continue Audit");
            Driver.Select("ListView", 0, 1);
            Support.Page<CreateAudit>();
            Driver.Click("Continue");
            page = Support.Page<Section>();
            // Index 3 was set before leaving, so reopening reads the stored answer back into the
            // picker.
            Assert.Equal(3, Host.Run(() => Questions(page)[1].Descendants().OfType<Picker>().First().SelectedIndex));
            // From the first section, Previous Section leads back to the audit creation page.
            Driver.Click("Previous Section");
            Support.Page<CreateAudit>();
        }

        [Fact]
        public void CommentsAreAddedEditedAndDeleted()
        {
            var page = OpenFirstSection();
            Options(page, 0, "Comments");
            Support.Page<ModalViews.QuestionComment>();
            // Saving an empty comment shows the required error and leaves the modal open.
            Driver.Click("Save Comments");
            Support.WaitText("error_message", "Comments is a required field");
            Driver.Type("FieldEditor", "Exit blocked by pallets");
            Driver.Click("Save Comments");
            // After the save the section shows again, and the question's ShowComments is set.
            Refreshed(page);
            Assert.Equal("Exit blocked by pallets", Stored("S101-1-Q1").Comment);
            Assert.True(Host.Run(() => Questions(page)[0].CurrentQuestion.QuestionAnswer.ShowComments));
            // Expanding the question is saved right away to isExpanded.
            Expand(page, 0);
            Assert.True(Stored("S101-1-Q1").isExpanded);

            Options(page, 0, "Comments");
            Support.Page<ModalViews.QuestionComment>();
            // Yes answers the confirmation raised by delete_action. Deleting leaves the stored
            // Comment as an empty string.
            Host.Answers.Enqueue("Yes");
            Driver.Click("delete_action");
            Refreshed(page);
            Assert.Equal("", Stored("S101-1-Q1").Comment);
        }

        [Fact]
        public void ActionsAreAddedEditedAssignedElsewhereAndDeleted()
        {
            var page = OpenFirstSection();
            // Partly compliant also turns the icon red, and the sheet entry then reads Actions (0)
            // - (Required).
            Answer(page, 0, 2);
            Assert.Equal("red_plus", Icon(page, 0));
            Options(page, 0, "Actions (0) - (Required)");
            Support.Page<ModalViews.QuestionActions>();
            // The action editor starts with a suggested text, and clearing it brings the required
            // error.
            Assert.Equal("Put right: fire exits are clear", Host.Run(() => Driver.Find<Editor>("action_editor").Text));
            Driver.Type("action_editor", "");
            Driver.Click("Save Action");
            Support.WaitText("error_message", "Action is a required field.");
            Driver.Type("action_editor", "Clear the exit");
            Driver.Click("Save Action");
            Refreshed(page);
            // Once an action is saved the icon turns green, and the action shows as an ActionRow
            // whose label named text holds it.
            Assert.Equal("green_plus", Icon(page, 0));
            var row = Host.Run(() => Questions(page)[0].Descendants().OfType<ViewModels.ActionRow>().Single());
            Assert.Equal("Clear the exit", Host.Run(() => ((Label)row.FindByName("text")).Text));

            // Editing by tapping the row, then deleting.
            Driver.Tap(Host.Run(() => row.Descendants().OfType<Label>().First()));
            Support.Page<ModalViews.QuestionActions>();
            Driver.Type("action_editor", "Clear the exit today");
            Driver.Click("Save Action");
            Refreshed(page);
            // Single proves that the edit changed the existing action instead of adding a second
            // one.
            Assert.Equal("Clear the exit today", Host.Run(() => AppSettings.Database.Table<action>().Single().ActionText));
            row = Host.Run(() => Questions(page)[0].Descendants().OfType<ViewModels.ActionRow>().Single());
            Driver.Tap(Host.Run(() => row.Descendants().OfType<Label>().First()));
            Support.Page<ModalViews.QuestionActions>();
            Host.Answers.Enqueue("Yes");
            Driver.Click("delete_action");
            Refreshed(page);
            Assert.Equal(0, Host.Run(() => AppSettings.Database.Table<action>().Count()));
            // With no action left, the icon goes back to red.
            Assert.Equal("red_plus", Icon(page, 0));

            // Assigned elsewhere needs no text, and a tap on its panel takes it off again.
            Options(page, 0, "Actions (0) - (Required)");
            Support.Page<ModalViews.QuestionActions>();
            // The modal's Switch sets ActionAssignedElsewhere, which turns the icon green just as
            // a saved action does.
            Driver.Toggle("Switch");
            Driver.Click("Save Action");
            Refreshed(page);
            Assert.True(Stored("S101-1-Q1").ActionAssignedElsewhere);
            Assert.Equal("green_plus", Icon(page, 0));
            Expand(page, 0);

            // An image picked while the section was left and shown again leaves one prompt a tap.
            var picker = new WaitingPicker();
            // The gallery is swapped for WaitingPicker, whose task completes only when the test
            // sets Picked, so the pick stays pending through the visit to the observation modal.
            var gallery = DependencyService.Get<Controls.IPicturePicker>();
            DependencyService.RegisterSingleton<Controls.IPicturePicker>(picker);
            try
            {
                Options(page, 0, "Images (0)", "Select existing from device");
                Host.WaitFor(() => picker.Asked, "gallery opened");
                Driver.Click("Add Observation");
                Support.Page<ModalViews.AddObservation>();
                Host.Answers.Enqueue("Yes");
                Driver.Click("Cancel");
                Refreshed(page);
                // The pick completes only now, after the section has shown again, and the wait
                // below checks that the late image is still saved as an attachment.
                picker.Picked.SetResult(File.OpenRead(MakeImage("late.jpg")));
                Host.WaitFor(() => AppSettings.Database.Table<attachment>().Count() == 1, "image saved");
            }
            finally
            {
                // The earlier picker is registered again in finally, so the tests that follow get
                // it back even if a step here fails.
                DependencyService.RegisterSingleton(gallery);
            }
            // The dialog count is taken before the tap so that only the dialogs raised after it
            // are searched.
            var before = Support.DialogCount;
            Host.Answers.Enqueue("Yes");
            // Tapping the Action Assigned Elsewhere panel asks whether to remove it, and the
            // queued Yes confirms.
            Driver.Tap("Action Assigned Elsewhere");
            Host.WaitFor(() => !Questions(page)[0].CurrentQuestion.QuestionAnswer.ActionAssignedElsewhere, "elsewhere removed");
            Assert.False(Stored("S101-1-Q1").ActionAssignedElsewhere);
            // Skip(before) limits the check to dialogs raised since the tap, among which exactly
            // one removal prompt is allowed.
            Assert.Equal(1, Host.Run(() => Host.Dialogs.Skip(before).Count(d => d.Contains("remove 'Action assigned elsewhere'"))));
        }

        [Fact]
        public void RootCausesNeedCommentsAPrimaryAndItsSecondary()
        {
            var page = OpenFirstSection();
            Answer(page, 0, 2);
            var before = Support.DialogCount;
            Options(page, 0, "Root Cause (0) - (Optional)");
            Support.Page<ModalViews.QuestionRootCause>();
            // The required checks come in order: comments first, then the primary cause, then the
            // secondary cause.
            Driver.Click("Save Root Cause");
            Support.WaitText("error_message", "Comments is a required field.");
            Driver.Type("action_editor", "Staff unaware");
            Driver.Click("Save Root Cause");
            Support.WaitText("error_message", "Primary Root Cause is a required field.");
            // Primary index 0 with secondary index 1 ends up stored as primary 1 and secondary 12.
            // The row shows the two names joined by " > ", with the comments on a second line.
            Driver.Pick("primary_picker", 0);
            Driver.Click("Save Root Cause");
            Support.WaitText("error_message", "Secondary Root Cause is a required field.");
            Driver.Pick("Picker#2", 1);
            Driver.Click("Save Root Cause");
            Refreshed(page);
            var stored = Host.Run(() => AppSettings.Database.Table<root_cause>().Single());
            Assert.Equal((1, 12, "Staff unaware"), (stored.RootCausePrimary, stored.RootCauseSecondary, stored.RootCauseText));
            var row = Host.Run(() => Questions(page)[0].Descendants().OfType<ViewModels.ActionRow>().Single());
            Assert.Equal("Training > Training out of date" + Environment.NewLine + "Comments: Staff unaware", Host.Run(() => ((Label)row.FindByName("text")).Text));

            // Changed to a primary without secondaries, which the row still shows.
            Driver.Tap(Host.Run(() => row.Descendants().OfType<Label>().First()));
            Support.Page<ModalViews.QuestionRootCause>();
            // Primary index 1 offers no secondary to choose, so the save succeeds and
            // RootCauseSecondary is stored as 0.
            Driver.Pick("primary_picker", 1);
            Driver.Click("Save Root Cause");
            Refreshed(page);
            row = Host.Run(() => Questions(page)[0].Descendants().OfType<ViewModels.ActionRow>().Single());
            Assert.StartsWith("Equipment", Host.Run(() => ((Label)row.FindByName("text")).Text));
            Assert.Equal(0, Host.Run(() => AppSettings.Database.Table<root_cause>().Single().RootCauseSecondary));

            Driver.Tap(Host.Run(() => row.Descendants().OfType<Label>().First()));
            Support.Page<ModalViews.QuestionRootCause>();
            // Yes confirms the delete, which leaves no root_cause row.
            Host.Answers.Enqueue("Yes");
            Driver.Click("delete_action");
            Refreshed(page);
            Assert.Equal(0, Host.Run(() => AppSettings.Database.Table<root_cause>().Count()));
        }

        /// <summary>
        /// Writes a plain orange 640 by 480 JPEG at quality 80 into a new temp folder and returns
        /// its path, which the tests give to the camera and gallery settings.
        /// </summary>
        public static string MakeImage(string name)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("welnevik-img").FullName, name);
            using (var bitmap = new SKBitmap(640, 480))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Orange);
                using (var data = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 80))
                    File.WriteAllBytes(path, data.ToArray());
            }
            return path;
        }

        [Fact]
        public void ImagesComeFromTheCameraOrGalleryAndCanBeDeleted()
        {
            var page = OpenFirstSection();
            var before = Support.DialogCount;
            // Only the Images entry is queued, so the following sheet gets no choice. The test
            // waits for a dialog containing "attach an image" and then for the section to show
            // again.
            Options(page, 0, "Images (0)");
            Host.WaitForDialog("attach an image", before);
            Host.WaitFor(() => Host.Shown == page, "dismissed");

            Environment.SetEnvironmentVariable("WELNEVIK_CAMERA_IMAGE", MakeImage("camera.jpg"));
            Options(page, 0, "Images (0)", "Take new photo");
            Host.WaitFor(() => AppSettings.Database.Table<attachment>().Count() == 1, "photo saved");
            var photo = Host.Run(() => AppSettings.Database.Table<attachment>().Single());
            // The photo is stored as a .jpg under Support.Storage. Decoding its stored Thumbnail
            // bytes gives a 180 by 150 image.
            Assert.Equal(".jpg", photo.AttachmentType);
            Assert.True(File.Exists(photo.Url));
            using (var thumbnail = SKBitmap.Decode(photo.Thumbnail))
                Assert.Equal((180, 150), (thumbnail.Width, thumbnail.Height));
            Assert.StartsWith(Support.Storage, photo.Url);

            // The entry label counts attachments, so after the photo it reads Images (1).
            Environment.SetEnvironmentVariable("WELNEVIK_GALLERY_IMAGE", MakeImage("gallery.jpg"));
            Driver.Click("Previous Section");
            Support.Page<CreateAudit>();
            Driver.Click("Continue");
            page = Support.Page<Section>();
            Options(page, 0, "Images (1)", "Select existing from device");
            Host.WaitFor(() => AppSettings.Database.Table<attachment>().Count() == 2, "picked image saved");

            Driver.Click("Previous Section");
            Support.Page<CreateAudit>();
            Driver.Click("Continue");
            page = Support.Page<Section>();
            // Thumbnails are matched by the type name AttachmentImage, and the two attachments
            // give two of them.
            var thumbnails = Host.Run(() => Questions(page)[0].Descendants().OfType<Image>().Where(i => i.GetType().Name == "AttachmentImage").ToArray());
            Assert.Equal(2, thumbnails.Length);
            // Tapping the first thumbnail opens the image modal, and deleting there leaves one
            // attachment.
            Driver.Tap(thumbnails[0]);
            Support.Page<ModalViews.QuestionImages>();
            Host.Answers.Enqueue("Yes");
            Driver.Click("delete_action");
            Refreshed(page);
            Assert.Equal(1, Host.Run(() => AppSettings.Database.Table<attachment>().Count()));

            Environment.SetEnvironmentVariable("WELNEVIK_CAMERA_IMAGE", null);
            before = Support.DialogCount;
            Options(page, 0, "Images (1)", "Take new photo");
            Host.WaitForDialog("No Camera", before);

            // Without a camera, or after a cancelled pick, the options still open and the section
            // is rebuilt when it shows again.
            Support.Idle();
            Environment.SetEnvironmentVariable("WELNEVIK_GALLERY_IMAGE", null);
            Options(page, 0, "Images (1)", "Select existing from device");
            Support.WaitForDialogAnswered("Select existing from device");
            Support.Idle();
            // The control shown now is kept so the check at the end can tell that saving the
            // comment made the section build new question controls.
            var shown = Questions(page)[0];
            Options(page, 0, "Comments");
            Support.Page<ModalViews.QuestionComment>();
            Driver.Type("FieldEditor", "Seen");
            Driver.Click("Save Comments");
            Refreshed(page);
            Assert.NotSame(shown, Questions(page)[0]);
        }

        /// <summary>
        /// Stands in for the device gallery: each call sets Asked and returns Picked's task, which
        /// stays pending until the test completes it.
        /// </summary>
        class WaitingPicker : Controls.IPicturePicker
        {
            public readonly TaskCompletionSource<Stream> Picked = new TaskCompletionSource<Stream>();
            public bool Asked;

            public Task<Stream> GetImageStreamAsync()
            {
                Asked = true;
                return Picked.Task;
            }
        }

        [Fact]
        public void ObservationsAreAddedEditedAndDeletedFromEveryEntry()
        {
            var page = OpenFirstSection();
            Driver.Click("Add Observation");
            Support.Page<ModalViews.AddObservation>();
            // The observation text is checked before the requirement, so each save brings one
            // error. FieldEditor#1 and FieldEditor#2 are filled in that same order.
            Driver.Click("Save Observation");
            Support.WaitText("error_message", "Observation is a required field.");
            Driver.Type("FieldEditor#1", "Loose cable");
            Driver.Click("Save Observation");
            Support.WaitText("error_message", "Requirement is a required field.");
            Driver.Type("FieldEditor#2", "Cables secured");
            Driver.Click("Save Observation");
            Refreshed(page);
            Assert.Equal("Loose cable", Host.Run(() => AppSettings.Database.Table<observation>().Single().ObservationText));

            // The menu's button shows on section and observation pages only.
            Assert.True(Host.Run(() => Driver.Find<Button>("obs_btn").IsVisible));
            // obs_btn opens the same modal from the menu, which adds a second observation.
            Driver.Click("obs_btn");
            Support.Page<ModalViews.AddObservation>();
            Driver.Type("FieldEditor#1", "Dusty vents");
            Driver.Type("FieldEditor#2", "Vents cleaned");
            Driver.Click("Save Observation");
            Refreshed(page);

            Driver.Click("Additional Observations");
            var list = Support.Page<Observations>();
            // Waits for the list to show and to hold both observations before the first one is
            // selected.
            Host.WaitFor(() => list.model.ShowList && list.model.CurrentAudit.Observations.Count == 2, "two listed");
            Driver.Select("ListView", 0);
            Support.Page<ModalViews.AddObservation>();
            // Selecting an existing observation opens the modal for editing, as its title shows.
            Assert.Equal("Edit Observation Details", Support.Text("title_label"));
            Host.Answers.Enqueue("Yes");
            Driver.Click("delete_action");
            // Deleting from the list's modal returns to the list with one observation left.
            Host.WaitFor(() => Host.Shown == list && list.model.CurrentAudit.Observations.Count == 1, "one left");
            Driver.Click("Add Observation");
            Support.Page<ModalViews.AddObservation>();
            // Cancelling a new observation asks first, and Yes discards it and returns to the
            // list.
            Host.Answers.Enqueue("Yes");
            Driver.Click("Cancel");
            Host.WaitFor(() => Host.Shown == list, "back");

            Driver.Click("Dashboard");
            Support.Page<Dashboard>();
            // On the dashboard the menu's obs_btn is hidden.
            Assert.False(Host.Run(() => Driver.Find<Button>("obs_btn").IsVisible));
        }

        [Fact]
        public void MenuOpensEachPageOfTheCurrentAudit()
        {
            // Each menu entry is clicked in turn and the page it opens is checked. Audit Creation
            // and Current Audit both lead to the creation page, and Start a new Audit leads to the
            // template list.
            OpenFirstSection();
            Driver.Click("Housekeeping");
            Assert.EndsWith("Housekeeping", Support.Page<Section>().Title);
            Driver.Click("Audit Creation");
            Support.Page<CreateAudit>();
            Driver.Click("Additional Observations");
            Support.Page<Observations>();
            Driver.Click("Current Audit");
            Support.Page<CreateAudit>();
            Driver.Click("Start a new Audit");
            Support.Page<Templates>();
            Driver.Click("Dashboard");
            Support.Page<Dashboard>();
            Assert.False(Host.Run(() => Driver.Find<Button>("overview_button").IsVisible));
            // Log Out asks for confirmation. After Yes the login page shows and the stored
            // accountId is empty.
            Host.Answers.Enqueue("Yes");
            Driver.Click("Log Out");
            Support.Page<LoginUsername>();
            Assert.Equal("", Host.Run(() => AppSettings.Settings.accountId));
        }
    }
}

/*
 * Acts as the app shell: a Menu sits in the popover master pane and the detail pane starts as a
 * Dashboard wrapped in a NavigationPage. MessagingCenter audit messages update CurrentAudit and
 * tell the Menu to build or clear its audit navigation. Each time the page appears it fetches
 * settings from Api and replaces the stored configuration. Depending on the result it logs the
 * user out, shows a lockout modal or shows a one-off message. The public methods swap the detail
 * page or push a modal.
 */
using System;
using Xamarin.Forms;
using WelneVik.Library;
using WelneVik.Library.Models;
using WelneVik.Library.Helpers;
using WelneVik.ViewModels;
using WelneVik.Views;

namespace WelneVik
{
	public class RootPage : MasterDetailPage
	{
		public audit CurrentAudit { get; set; }

		public RootPage()
		{
            this.MasterBehavior = MasterBehavior.Popover;
			Menu menu = new Menu();
            menu.MasterPage = this;
            Master = menu;

            Detail = new NavigationPage(new Dashboard()) { BarBackgroundColor = Color.FromHex("#c00c00"), BarTextColor = Color.White };

			// Only messages sent with a ContentPage as the sender and an audit payload reach these
			// handlers.
			MessagingCenter.Subscribe<ContentPage, audit>(this, "open_audit", (s, e) =>
			{
				CurrentAudit = e;
                (Master as Menu).CreateAuditNav();
				return;
			});

			MessagingCenter.Subscribe<ContentPage, audit>(this, "delete_audit", (s, e) =>
			{
				CurrentAudit = null;
				(Master as Menu).ClearAuditNav();

                // After a deletion the detail pane is replaced by an Uploaded page built from the
                // audit's reference.
                Detail = new NavigationPage(new Uploaded(e.AuditRef, this)) { BarBackgroundColor = Color.FromHex("#c00c00"), BarTextColor = Color.White };
				return;
			});

			MessagingCenter.Subscribe<ContentPage, audit>(this, "delete_audit_dashboard", (s, e) =>
			{
				// The menu is cleared only when the deleted audit, matched by id, is the one
				// currently open.
				if (CurrentAudit != null && CurrentAudit.id == e.id)
				{
					CurrentAudit = null;
					(Master as Menu).ClearAuditNav();
				}
				return;
			});
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// UpdateSettings is async void and not awaited, so OnAppearing returns before the
			// request finishes; its errors are caught inside it.
			UpdateSettings();
		}


		async void UpdateSettings()
		{
            try
            {
                var got_response = false;
                var result = await Api.GetSettings();

                // An unauthorised result clears personal data and replaces the main page with the
                // login page before any configuration is touched.
                if (result.status == MResultStatus.UNAUTHORISED)
                {
                    await this.DisplayAlert("Session Expired", "You do not have authorisation to view this data. Please log in again.", "OK");
                    AppSettings.Settings.ClearPersonalData();
                    Application.Current.MainPage = new LoginUsername();
                    return;
                }

				if (result.status == MResultStatus.SUCCESS)
				{
					// The old configuration is deleted first. The new one is then stamped with the
					// account id and saved.
					if (AppSettings.Configuration != null)
					{
						AppSettings.Configuration.Delete();
					}

					AppSettings.Configuration = (settings)result.data;
					AppSettings.Configuration.AccountId = AppSettings.Settings.accountId;
					AppSettings.Configuration.Save();
					got_response = true;
				}

				// This block also runs when the fetch failed, using any configuration already
				// held. A message, though, is only shown after a fresh successful fetch.
				if (AppSettings.Configuration != null)
				{
					if (AppSettings.Configuration.IsLockout == true)
					{
						await this.Navigation.PushModalAsync(new LockoutPage(AppSettings.Configuration.Message));
						return;
					}
					else
					{
						if (!String.IsNullOrEmpty(AppSettings.Configuration.Message))
						{
							if (got_response == true)
							{
								await this.DisplayAlert("", AppSettings.Configuration.Message, "OK");
								// The message is blanked and saved so the stored copy no longer
								// holds it.
								AppSettings.Configuration.Message = "";
                                AppSettings.Configuration.Save();
							}
						}
					}
				}
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Configuration Error", ex.Message, "OK");
            }
        }

		public void PushPage(ContentPage page)
		{
			Detail = new NavigationPage(page) { BarBackgroundColor = Color.FromHex("#c00c00"), BarTextColor = Color.White };
            // Setting IsPresented to false closes the popover menu after the detail page is
            // swapped.
            this.IsPresented = false;
		}

		public void InsertPage(ContentPage page)
		{
			Detail = new NavigationPage(page) { BarBackgroundColor = Color.FromHex("#c00c00"), BarTextColor = Color.White };
			this.IsPresented = false;
		}

        public void PushModalPage(ContentPage page)
        {
            Detail.Navigation.PushModalAsync(page);
        }

        async void NavigateTo(WelneVik.ViewModels.MenuItem menu)
        {
            IsPresented = false;

			// TargetType needs a public parameterless constructor for Activator.CreateInstance to
			// build it. Other page types go through PushPage on the main page, which assumes the
			// main page is a RootPage.
			Page displayPage = (Page)Activator.CreateInstance(menu.TargetType);

			if (menu.PageType == PageType.MASTER_DETAIL)
			{
				Detail = new NavigationPage(displayPage) { BarBackgroundColor=Color.FromHex("#c00c00"),BarTextColor=Color.White };
			}
			else
			{
				((RootPage)Application.Current.MainPage).PushPage((ContentPage)displayPage);
			}
        }


	}
}

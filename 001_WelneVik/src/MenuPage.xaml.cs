/*
 * Builds the side menu page in code as a vertical stack with a bold white heading, the menu list
 * and a footer showing the app version from the app settings. The list is kept in the public Menu
 * property so other code can reach it after construction.
 */
using Xamarin.Forms;
using WelneVik.ViewModels;
using WelneVik.Library;
using WelneVik.Library.Models;

namespace WelneVik
{
	public class MenuPage : ContentPage
	{
		public ListView Menu { get; set; }

		public MenuPage()
		{
			Title = "Menu";
			Icon = (FileImageSource)"hamburger";
			BackgroundColor = Color.FromHex("C00C00");
            // Menu has to be assigned here, before the layout is built, because it is added as the
            // stack's second child below.
            Menu = new MenuListView();


			var greeting = new ContentView
			{
				Padding = new Thickness(10,36,0,5),
				Content = new Label { TextColor=Color.FromHex("FFFFFF"),FontAttributes = FontAttributes.Bold, Text="Menu" }
			};

			var layout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10, 36, 0, 5),
				Spacing = 0
			};

  			layout.Children.Add(greeting);
			layout.Children.Add(Menu);

            // The version text is read once, when the page is constructed, so a later change to
            // the settings only shows on a new page.
            var label = new Label {

                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 55,
                TextColor = Color.FromHex("FFFFFF"),
                Text = "Callero Ltd (c) App V"+AppSettings.Settings.app_version
            };

            layout.Children.Add(label);

            Content = layout;

           

        }
	}
}

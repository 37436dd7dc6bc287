/*
 * Menu list that shows a new MenuListData on a transparent background without separators,
 * rendering each entry as a MenuCell.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelneVik.ViewModels
{
    public class MenuListView : ListView
    {
        public MenuListView()
        {
            List<MenuItem> data = new MenuListData();

            ItemsSource = data;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;

            // Each row is a MenuCell. Because it derives from ImageCell, the text and image
            // bindings apply to Title and IconSource.
            var cell = new DataTemplate(typeof(MenuCell));
            cell.SetBinding(TextCell.TextProperty, "Title");
            cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");

            ItemTemplate = cell;
        }
    }
}

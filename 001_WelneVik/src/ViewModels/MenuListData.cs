/*
 * Fills itself on construction with four fixed menu entries in display order. Every entry uses
 * PageType.Root and sets no IconSource, so the icons bound from these entries are empty.
 */
using System.Collections.Generic;
using WelneVik.ViewModels;
using WelneVik.Views;
using WelneVik;

namespace WelneVik.ViewModels
{
    public class MenuListData : List<MenuItem>
    {
        public MenuListData()
        {
            Add(new MenuItem()
            {
                Title = "Dashboard",
                TargetType = typeof(Dashboard),
                PageType = PageType.Root
            });

            // Carry Out targets the same Dashboard page as the first entry, so the two differ only
            // in their title.
            Add(new MenuItem()
            {
                Title = "Carry Out",
                TargetType = typeof(Dashboard),
                PageType = PageType.Root
            });

            Add(new MenuItem()
            {
                Title = "Templates",
                TargetType = typeof(Templates),
                PageType = PageType.Root
            });

            Add(new MenuItem()
            {
                Title = "Log Out",
                TargetType = typeof(Logout),
                PageType = PageType.Root
            });
        }
    }
}

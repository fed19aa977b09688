/*
 * One entry of a menu (NavigationMenu, NavigationMenuItem, PopupMenu): its name and icon, and what
 * a tap does: open the page OnTappedShowPage, or else run OnTappedCommand with State.
 */
using System;
using System.Windows.Input;

namespace CrossPlatform.ViewModel
{
    public class MenuItemViewModel
    {
        public string Name { get; set; }

        public string Icon { get; set; }

        public Type OnTappedShowPage { get; set; }

        public ICommand OnTappedCommand { get; set; }

        public object State { get; set; }
    }
}

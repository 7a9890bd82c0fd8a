/*
 * Menu entry holding a title, subheading, command and submenu flag; all four are set only in the
 * constructor, with isSubmenuItem false unless given.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application
{
    public class MenuItem : MvxNotifyPropertyChanged
    {
        public MenuItem(string title, string subheading, ICommand command, bool isSubmenuItem = false)
        {
            Title = title;
            Subheading = subheading;
            Command = command;
            IsSubMenuItem = isSubmenuItem;
        }

        public string Title { get; private set; }
        public string Subheading { get; private set; }
        public ICommand Command { get; private set; }
        public bool IsSubMenuItem { get; private set; }
    }
}

/*
 * Builds the side-menu entries once in the constructor and exposes each entry's command for
 * binding. A view selects an entry through MenuItemSelectedCommand, which runs that entry's own
 * command. The navigation commands either show a target view model or hand home navigation to the
 * startup workflow, and then close the menu. The web link entry opens a page chosen by indexing
 * dynUrls with curLanguagePos. Cached commands are created on first read, and the constructor
 * triggers that read while it fills the list.
 */
using System.Collections.Generic;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Utilities;
using MvvmCross.Plugins.WebBrowser;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.About;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Application.ViewModels.Registration;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Application.ViewModels.Support;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.ViewModels
{            
    /// <summary>
    /// Side menu: a fixed list of entries, each running its own command; most of these commands
    /// close the menu after navigating.
    /// </summary>
    public class MainMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the cached commands; each stays null until its property is first
        /// read. The constructor reads all of them except _menuItemSelectedCommand while building
        /// the menu.
        /// </summary>
        private MvxCommand _navigateToHomeCommand;
        private MvxCommand _navigateToSoundSettingsCommand;
        private MvxCommand _navigateToUserProfileCommand;
        private MvxCommand _launchRaldaliaWebLinkCommand;
        private MvxCommand _navigateToSpeakerRegistrationCommand;
        private MvxCommand<MenuItem> _menuItemSelectedCommand;
        private readonly IClientInformation _clientInfo;
        private IDialog _dialog;
        private IMvxWebBrowserTask _webBrowserTask;
        private readonly IStartupWorkflow _startupWorkflow;


        private static readonly string DYN_HOME_URL_ENGLISH = "https://www.vendor.example/";
        private static readonly string DYN_HOME_URL_CHINA = "https://cn.vendor.example/";
        private static readonly string DYN_HOME_URL_RUSSIA = "https://ru.vendor.example/";
        private static readonly string DYN_HOME_URL_DEUTSCH = "https://de.vendor.example/";
        private static readonly string DYN_HOME_URL_POLSKA = "https://pl.vendor.example/";
        /// <summary>
        /// Index into dynUrls used when nothing else sets curLanguagePos.
        /// </summary>
        private static readonly int DYN_HOME_URL_DEFAULT_POS = 0;


        /// <summary>
        /// The array order must match the *_POS fields below, because curLanguagePos indexes it
        /// directly; a value outside 0 to 4 throws when the link is opened.
        /// </summary>
        private string[] dynUrls = {DYN_HOME_URL_ENGLISH,
                                    DYN_HOME_URL_CHINA,
                                    DYN_HOME_URL_RUSSIA,
                                    DYN_HOME_URL_DEUTSCH,
                                    DYN_HOME_URL_POLSKA };


        /// <summary>
        /// Positions in dynUrls that curLanguagePos can be set to. For example, assigning
        /// DYN_HOME_URL_DEUTSCH_POS gives index 3, which is the fourth array entry.
        /// </summary>
        public readonly int DYN_HOME_URL_ENGLISH_POS = 0;
        public readonly int DYN_HOME_URL_CHINA_POS = 1;
        public readonly int DYN_HOME_URL_RUSSIA_POS = 2;
        public readonly int DYN_HOME_URL_DEUTSCH_POS = 3;
        public readonly int DYN_HOME_URL_POLSKA_POS = 4; 

        /// <summary>
        /// The web link command reads this value each time it runs, so a new value takes effect on
        /// the next tap. It starts at the static default of 0, which is the first dynUrls entry.
        /// </summary>
        public int curLanguagePos = MainMenuViewModel.DYN_HOME_URL_DEFAULT_POS;

        public MainMenuViewModel(
            IClientInformation clientInfo,
            IDialog dialog,
            IMvxWebBrowserTask webBrowserTask,
            IStartupWorkflow startupWorkflow)
        {
            _clientInfo = clientInfo;
            _dialog = dialog;
            _webBrowserTask = webBrowserTask;
            _startupWorkflow = startupWorkflow;


            // Entries appear in list order: three main entries, then a blank submenu row with a
            // null command, then four submenu links. Only the home entry's description depends on
            // HomeViewIsRadioHome.
            var menuItems = new List<MenuItem>
            {
                new MenuItem(HomeViewIsRadioHome ? Translation.menu_music : Translation.menu_music, HomeViewIsRadioHome ? Translation.menu_radio_description : Translation.menu_music_description, NavigateToHomeCommand),
                new MenuItem(Translation.menu_profiles, Translation.menu_profiles_description, NavigateToUserProfileCommand),
                new MenuItem(Translation.menu_speakers, Translation.menu_speakers_description, NavigateToSoundSettingsCommand),
                new MenuItem(string.Empty, string.Empty, null, isSubmenuItem: true),
                new MenuItem(Translation.speakerregistration_link1, string.Empty, NavigateToSpeakerRegistrationCommand, isSubmenuItem: true),                
                new MenuItem(Translation.menu_help, string.Empty, new MvxCommand(() => Navigate<SupportViewModel>()), isSubmenuItem: true),
                new MenuItem(Translation.menu_raldalia_link, string.Empty, LaunchRaldaliaWebLinkCommand, isSubmenuItem: true),
                new MenuItem(Translation.about_app, string.Empty, new MvxCommand(() => 
                {
                    // Help and about get commands built inline here, once per menu, instead of
                    // cached properties. They can therefore only be reached through MenuItems.
                    ShowViewModel<AboutViewModel>();
                    Close(this);
                }), isSubmenuItem: true),
            };
            
            // The list is built once in the constructor, so the menu text follows the translation
            // strings in effect at that point.
            MenuItems.ReplaceWith(menuItems);         
        }

        public MvxCommand NavigateToHomeCommand
        {
            get 
            {
                // Commands are created lazily and cached, so every menu item and binding shares
                // the same instance.
                return _navigateToHomeCommand ?? (_navigateToHomeCommand = new MvxCommand(() =>
                {
                    // Home is reached through the startup workflow rather than ShowViewModel. The
                    // menu closes after that call returns.
                    _startupWorkflow.NavigateToHome();
                    Close(this);
                }));
            }
        }
        
        public MvxCommand NavigateToSoundSettingsCommand
        {
            get 
            { 
                return _navigateToSoundSettingsCommand ?? (_navigateToSoundSettingsCommand = new MvxCommand(() => 
                {
                    // The target is shown before the menu closes, matching the order used by the
                    // other navigation commands.
                    ShowViewModel<SpeakerSelectionViewModel>();
                    Close(this);
                })); 
            }
        }

        public MvxCommand NavigateToUserProfileCommand
        {
            get
            {
                return _navigateToUserProfileCommand ?? (_navigateToUserProfileCommand = new MvxCommand(() => 
                {
                    ShowViewModel<UserProfileViewModel>();
                    Close(this);
                }));
            }
        }

        public MvxCommand NavigateToSpeakerRegistrationCommand
        {
            get
            {
                return _navigateToSpeakerRegistrationCommand ?? (_navigateToSpeakerRegistrationCommand = new MvxCommand(() =>
                {
                    ShowViewModel<RegisterProductsViewModel>();
                    Close(this);
                }));
            }
        }

        public MvxCommand LaunchRaldaliaWebLinkCommand
        {
            get
            {
                // The URL is looked up when the command runs, not when it is created. With
                // curLanguagePos at 2, it opens the third dynUrls entry.
                return _launchRaldaliaWebLinkCommand ?? (_launchRaldaliaWebLinkCommand = new MvxCommand(() =>
                {
                    // Unlike the other entries, this one opens an external page and leaves the
                    // menu open.
                    _webBrowserTask.ShowWebPage(dynUrls[curLanguagePos]);
                }));
            }
        }

        public MvxCommand<MenuItem> MenuItemSelectedCommand
        {
            get
            {
                // Gives the view one bound command for the whole list. It forwards to the tapped
                // entry's own command, so that command decides what happens.
                return _menuItemSelectedCommand ?? (_menuItemSelectedCommand = new MvxCommand<MenuItem>(item => 
                {
                    // The blank row was created with a null command, so selecting it does nothing
                    // here.
                    if (item.Command != null)
                    {
                        // Menu commands take no parameter, so null is passed.
                        item.Command.Execute(null);
                    }
                }));
            }
        }

        /// <summary>
        /// The constructor fills this once through ReplaceWith. The property is getter-only, so
        /// views keep observing the same collection instance.
        /// </summary>
        public MvxObservableCollection<MenuItem> MenuItems { get; } = new MvxObservableCollection<MenuItem>();

        /// <summary>
        /// Shows T, then closes the menu, in the same order as the inline navigation commands.
        /// </summary>
        private void Navigate<T>() where T : ViewModelBase
        {
            ShowViewModel<T>();
            Close(this);
        }
    }
}

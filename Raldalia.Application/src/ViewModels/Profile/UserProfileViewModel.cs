/*
 * Builds the user profile screen as one flat list of settings rows: user details, music taste,
 * linked streaming services and account actions. OnAppearing calls Load. Load fetches services and
 * taste every time but fetches user details only while UserInfo is null. CreateSettingsList then
 * rebuilds the rows and swaps them into SettingsItemsList on the main thread. Row commands open
 * other screens, unlink or open a service, change the photo or sign out. A mobile-number-verified
 * message clears UserInfo and forces a fresh load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Application.ViewModels.Favourites;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Application.ViewModels.Profile
{
    public class UserProfileViewModel : ViewModelBase
    {
        private readonly IDialog _dialog;
        private readonly IServiceAccounts _serviceAccounts;
        private readonly IUserAccount _userAccount;
        private readonly IProfileImageUpdater _profileImageUpdater;
        private readonly IMvxMessenger _messenger;
        private readonly IAppLauncher _appLauncher;
        private List<ServiceAccount> _services;
        private bool _isUpdatingImage;
        private MvxAsyncCommand _addServiceCommand;
        private MvxCommand _changeMusicProfileCommand;
        private MvxAsyncCommand<ServiceSettingsItem> _selectAccountCommand;
        private MvxAsyncCommand<ServiceSettingsItem> _openServiceAppCommand;
        private MvxAsyncCommand _signOutCommand;
        private MvxCommand<SettingsItem> _itemSelectedCommand;
        private MvxAsyncCommand _changePhotoCommand;
        private IFtuState _ftuState;
        private IProfileImageGenerator _profileImageGenerator;
        private ITasty _taste;
        /// <summary>
        /// Holds the token returned by Subscribe; the MvvmCross messenger keeps a subscription only
        /// while its token is still referenced.
        /// </summary>
        private IDisposable _mobileVerified;

        /// <summary>
        /// Bound list of rows. CreateSettingsList replaces it wholesale, and it is only edited item
        /// by item when an unlinked service row is removed.
        /// </summary>
        public MvxObservableCollection<SettingsItem> SettingsItemsList { get; } = new MvxObservableCollection<SettingsItem>();

        public UserProfileViewModel(
            IUserAccount userAccount,
            IServiceAccounts serviceAccounts,
            IDialog dialog,
            IProfileImageUpdater profileImageUpdater,
            IFtuState ftuState,
            IProfileImageGenerator profileImageGenerator,
            ITasty taste,
            IMvxMessenger messenger,
            IAppLauncher appLauncher)
        {
            _serviceAccounts = serviceAccounts;
            _userAccount = userAccount;
            _dialog = dialog;
            _profileImageUpdater = profileImageUpdater;
            _ftuState = ftuState;
            _profileImageGenerator = profileImageGenerator;
            _taste = taste;

            _messenger = messenger;
            _mobileVerified = _messenger.Subscribe<MobileNumberVerifiedMessage>(OnMobileNumberVerified);

            _appLauncher = appLauncher;

            ViewTitle = Core.Domain.Strings.Translation.userprofile_title;
        }

        public override bool SupportsMiniPlayer
        {
            get { return true; }
        }

        public UserInfo UserInfo { get; private set; }
        public string ProfileImageUri => UserInfo?.ImageUri;
        /// <summary>
        /// Copied from the generator's LastImageHeight straight after GenerateImage in Load,
        /// alongside the genre list in UserTasteGenres.
        /// </summary>
        public double MusicProfileHeight { get; set; }
        public List<UserTasteGenreAffinity> UserTasteGenres { get; set; }

        /// <summary>
        /// True while GetNewProfileImage is running; while it is true and rows already exist,
        /// CreateSettingsList leaves the list as it is.
        /// </summary>
        public bool IsUpdatingImage
        {
            get { return _isUpdatingImage; }
            set { _isUpdatingImage = value; }
        }

        public string UserName
        {
            // Falls back to the email address when GetNameFromFirstLastNames gives null, and is
            // null when UserInfo is null.
            get { return NameUtils.GetNameFromFirstLastNames(UserInfo?.FirstName, UserInfo?.LastName) ?? UserInfo?.EmailAddress; }
        }

        public MvxAsyncCommand<ServiceSettingsItem> SelectAccountCommand
        {
            get { return _selectAccountCommand ?? (_selectAccountCommand = new MvxAsyncCommand<ServiceSettingsItem>(OnSelectAccount)); }
        }

        public MvxAsyncCommand<ServiceSettingsItem> OpenServiceAppCommand
        {
            get { return _openServiceAppCommand ?? (_openServiceAppCommand = new MvxAsyncCommand<ServiceSettingsItem>(OnOpenServiceApp)); }
        }

        public MvxAsyncCommand AddServiceCommand
        {
            get { return _addServiceCommand ?? (_addServiceCommand = new MvxAsyncCommand(DoAddService, CanAddMoreServiceAccounts)); }
        }

        public MvxAsyncCommand SignOutCommand
        {
            get { return _signOutCommand ?? (_signOutCommand = new MvxAsyncCommand(DoSignOut)); }
        }

        public MvxCommand<SettingsItem> ItemSelectedCommand
        {
            get { return _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<SettingsItem>(OnItemSelected)); }
        }

        public MvxAsyncCommand ChangePhotoCommand
        {
            get { return _changePhotoCommand ?? (_changePhotoCommand = new MvxAsyncCommand(OnChangePhoto)); }
        }

        public MvxCommand ChangeMusicProfileCommand
        {
            get { return _changeMusicProfileCommand ?? (_changeMusicProfileCommand = new MvxCommand(OnChangeMusicProfile)); }
        }

        public override async Task OnAppearing()
        {
            // The busy indicator shows only when no user details are held yet; later refreshes run
            // without it.
            IsBusy = UserInfo == null;
            await base.OnAppearing();
            await Load(false);
        }

        public bool CanAddMoreServiceAccounts()
        {
            // True only when the service list is loaded and at least one service is not yet signed
            // in; a null list gives false.
            return _services?.Any(x => !x.IsSignedIn) == true;
        }

        private async Task Load(bool force)
        {
            _services = await _serviceAccounts.GetServiceAccounts();
            var taste = await _taste.Get(true);
            UserTasteGenres = _profileImageGenerator.GenerateImage(taste.AffinityGenres, false);
            MusicProfileHeight = _profileImageGenerator.LastImageHeight;

            // Held details are reused, so force only matters once UserInfo has been cleared, as
            // OnMobileNumberVerified does before calling Load(true).
            if (UserInfo == null)
            {
                UserInfo = await _userAccount.GetUserDetails(force);
                RaisePropertyChanged(nameof(UserName));
                RaisePropertyChanged(nameof(ProfileImageUri));
            }

            // IsBusy is cleared before the list is rebuilt, even when UserInfo is still null after
            // the fetch.
            IsBusy = false;
            CreateSettingsList();
        }

        private void CreateSettingsList()
        {
            // A null UserInfo only logs a warning; the list is still built with the fixed rows and
            // without the personal rows.
            if (UserInfo == null)
            {
                Logger.Warning($"UserInfo is null - service error when fetching?");
            }

            // Skips the rebuild while a photo change is running, but only once rows exist, so the
            // first build always happens.
            if (SettingsItemsList.Count > 0 && IsUpdatingImage)
            {
                return;
            }

            // Kept in a variable because the streaming services block is inserted right after this
            // row, located with IndexOf.
            SettingsItem musicProfileItem = new SettingsItem(Core.Domain.Strings.Translation.userprofile_updatemusicprofile, null, ChangeMusicProfileCommand, true);

            // Base order before insertions: info header, music header, music profile, update-music
            // row, account header, sign out.
            var settingsList = new List<SettingsItem>()
            {
                new HeaderSettingsItem(Core.Domain.Strings.Translation.userprofile_info_header),
                new HeaderSettingsItem(Core.Domain.Strings.Translation.userprofile_musicprofile_header),
                new MusicProfileSettingItem(UserTasteGenres, ChangeMusicProfileCommand),
                musicProfileItem,
                new HeaderSettingsItem(Core.Domain.Strings.Translation.userprofile_account_header),
                new SettingsItem(Core.Domain.Strings.Translation.userprofile_account_signout, null, SignOutCommand, true)
            };

            // Each personal row is inserted at index 1, just after the info header, so the last
            // insert ends up first: the final order is name, email, then mobile number.
            if (UserInfo?.MobileNumber != null)
            {
                settingsList.Insert(1, new SettingsItem(Core.Domain.Strings.Translation.signup_phone_phonenumber, UserInfo?.MobileNumber, new MvxCommand(() =>
                {
                    ShowViewModel<ChangeMobileNumberViewModel>();
                }), true));
            }

            if (UserInfo?.EmailAddress != null)
            {
                settingsList.Insert(1, new SettingsItem(Core.Domain.Strings.Translation.userprofile_info_mail, UserInfo?.EmailAddress, new MvxCommand(() =>
                {
                    ShowViewModel<ChangeEmailViewModel>();
                }), true));
            }

            var name = NameUtils.GetNameFromFirstLastNames(UserInfo?.FirstName, UserInfo?.LastName);

            if (name != null)
            {
                settingsList.Insert(1, new SettingsItem(Core.Domain.Strings.Translation.userprofile_info_name, name, null, false));
            }

            // In radio-only territories the streaming services header, the service rows and the
            // add row are all left out.
            if (!IsRadioOnlyTerritory)
            {
                // index advances after each insert, so the header, the signed-in services and the
                // add row follow one another. If the update-music row sits at position n-1, two
                // signed-in services fill positions n to n+3.
                int index = settingsList.IndexOf(musicProfileItem) + 1;
                settingsList.Insert(index++, new HeaderSettingsItem(Core.Domain.Strings.Translation.userprofile_streamingservices_header));

                foreach (var item in _services ?? new List<ServiceAccount>())
                {
                    // Only signed-in services get a row; a service that is not signed in is what
                    // lets AddServiceCommand run.
                    if (item.IsSignedIn)
                    {
                        string openTitle = item.Name;

                        // For spotify the row title becomes an open-app label; every other service
                        // shows just its name.
                        if (item.ServiceId == "spotify")
                        {
                            openTitle = string.Format(Core.Domain.Strings.Translation.userprofile_service_openapp, item.Name);
                        }

                        // The disconnect text goes in the username slot. The select command leads
                        // to the unlink flow, and the open command opens the service app.
                        settingsList.Insert(index++, new ServiceSettingsItem(item.ServiceId, openTitle, item.Name,
                                                                             Core.Domain.Strings.Translation.userprofile_service_disconnect, item.Icon, SelectAccountCommand, OpenServiceAppCommand));
                    }
                }

                settingsList.Insert(index++,
                                    new AddServiceSettingItem(Core.Domain.Strings.Translation.userprofile_services_addnew, AddServiceCommand));
            }

            // Refreshes whether the add row can run, since Load may have replaced _services.
            AddServiceCommand?.RaiseCanExecuteChanged();

            // The collection is replaced on the main thread because Load may continue on another
            // thread after its awaits.
            InvokeOnMainThread(() =>
            {
                SettingsItemsList.ReplaceWith(settingsList);
            });
        }

        private async Task DoAddService()
        {
            // Resumes the first-time service sign-in flow, then shows its home screen flagged as
            // re-entered from the app.
            await _ftuState.ResumeServiceSignIn();
            ShowViewModel<FtuHomeViewModel>(new { reenteringFlowFromApp = true });
        }

        private async Task OnSelectAccount(ServiceSettingsItem serviceItem)
        {
            // Asks for confirmation, naming the service and the user; declining skips the removal
            // but still refreshes the add command.
            var result = await _dialog.Confirm(
                Core.Domain.Strings.Translation.userprofile_service_disconnectprompt_title,
                string.Format(Core.Domain.Strings.Translation.userprofile_service_disconnectprompt_body, serviceItem.Name, UserName),
                Core.Domain.Strings.Translation.userprofile_service_disconnectprompt_okbtn,
                Core.Domain.Strings.Translation.userprofile_service_disconnectprompt_cancelbtn);

            if (result)
            {
                IsBusy = true;
                // On failure the callback shows an error dialog on the main thread; the returned
                // flag only decides whether the row is removed.
                var success = await _serviceAccounts.RemoveService(serviceItem.Id, err =>
                {
                    InvokeOnMainThread(() =>
                    {
                        _dialog.Show(Core.Domain.Strings.Translation.userprofile_service_disconnectfailedprompt_body,
                                     Core.Domain.Strings.Translation.general_playbackerror_serviceerror,
                                     Core.Domain.Strings.Translation.general_ok,
                                     null);
                    });
                });

                IsBusy = false;

                if (success)
                {
                    // Removes just this row instead of rebuilding the list; the service list is
                    // fetched again on the next Load.
                    SettingsItemsList.Remove(serviceItem);
                }
            }

            AddServiceCommand?.RaiseCanExecuteChanged();
        }

        private async Task DoSignOut()
        {
            await _userAccount.SignOutAsync();
        }

        private void OnItemSelected(SettingsItem item)
        {
            // Runs the row's own command with the row as its parameter; a row without a command
            // does nothing.
            item.Command?.Execute(item);
        }

        private async Task OnChangePhoto()
        {
            IsUpdatingImage = true;
            var result = await _profileImageUpdater.GetNewProfileImage();
            IsUpdatingImage = false;

            // An empty result means no new image was chosen; without UserInfo there is nothing to
            // update.
            if (!string.IsNullOrEmpty(result) && UserInfo != null)
            {
                UserInfo.ImageUri = result;
                RaisePropertyChanged(nameof(ProfileImageUri));
            }
        }

        private void OnChangeMusicProfile()
        {
            ShowViewModel<FavouritesViewModel>();
        }

        /// <summary>
        /// async void because a messenger callback has no caller to await. Clearing UserInfo makes
        /// Load fetch fresh details with force set to true.
        /// </summary>
        private async void OnMobileNumberVerified(MobileNumberVerifiedMessage msg)
        {
            UserInfo = null;
            await Load(true);
        }

        private Task OnOpenServiceApp(ServiceSettingsItem serviceItem)
        {
            // spotify opens its app through the spotify: URI scheme; any other service falls
            // through to the disconnect flow.
            if (serviceItem.Id == "spotify")
            {
                _appLauncher.OpenUri("spotify:");
                return Task.FromResult(0);
            }

            return OnSelectAccount(serviceItem);
        }
    }
}

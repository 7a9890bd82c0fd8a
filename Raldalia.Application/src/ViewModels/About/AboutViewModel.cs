/*
 * Builds the About screen's list of rows and, when the screen appears, loads the user id and may
 * add a row for sending diagnostic logs. The constructor fills the fixed rows (version, terms,
 * privacy, third-party software), so they exist before the view shows. OnAppearing then fetches
 * the stored credentials and the user config, and appends the send-logs row only when the config
 * enables it. Each row carries its own command, and ItemSelectedCommand just runs the tapped row's
 * command. The send-logs flag is static, so once any instance has seen it enabled, later instances
 * skip the config request.
 */
namespace Raldalia.Application.ViewModels.About
{
    using Teltetec.Core.Domain.Account.Api;
    using Teltetec.Core.Infrastructure.Api;
    using Teltetec.Core.Infrastructure.Authentication;
    using Teltetec.Core.Infrastructure.Environment;
    using Teltetec.Core.Infrastructure.Logging.SendLogs;
    using Raldalia.Core.Domain.Strings;
    using Raldalia.Application.ViewModels.SoundSettings;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Plugins.WebBrowser;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class AboutViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared by every instance and only ever set to true here, so after one positive config
        /// response every later appearance skips the user-config request.
        /// </summary>
        private static bool _sendLogsEnabled = false;

        private readonly IClientInformation _clientInfo;
        private readonly IApiConstants _apiConstants;
        private readonly IMvxWebBrowserTask _webBrowser;
        private readonly ILogSender _logSender;
        private readonly IApi _api;
        private readonly IUserCredentialsRepository _userRepo;

        private MvxCommand<SettingsItem> _itemSelectedCommand;
        private string _userId;

        public MvxObservableCollection<SettingsItem> SettingsItemsList { get; } = new MvxObservableCollection<SettingsItem>();

        public AboutViewModel(
            IClientInformation clientInfo,
            IApiConstants apiConstants,
            IMvxWebBrowserTask webBrowser,
            ILogSender logSender,
            IApi api,
            IUserCredentialsRepository userRepo
        )
        {
            _clientInfo = clientInfo;
            _apiConstants = apiConstants;
            _webBrowser = webBrowser;
            _logSender = logSender;
            _api = api;
            _userRepo = userRepo;

            ViewTitle = Translation.about_app;

            BuildSettingsList();
        }

        public override bool SupportsMiniPlayer => true;

        /// <summary>
        /// Created on first access and then reused. A row whose Command is null does nothing when
        /// tapped.
        /// </summary>
        public MvxCommand<SettingsItem> ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<SettingsItem>(item => item.Command?.Execute(null)));

        public string UserId => _userId;

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            var cred = await _userRepo.GetCredentialsAsync();
            // Stored before the property change is raised so that bindings read the new value. The
            // send-logs dialog also formats it into its text.
            _userId = cred.Id;

            // The change notification goes through the main thread because the code resumes after
            // awaits and the property is bound to the view.
            InvokeOnMainThread(() =>
            {
                RaisePropertyChanged(() => UserId);
            });

            // The check is by title so that repeated appearances never add a second send-logs row.
            if (!SettingsItemsList.Any(s => s.Title == Translation.diagnostics_sendlogs))
            {
                // get user preference if we need to
                if (!_sendLogsEnabled)
                {
                    var userConfig = await _api.MakeRequest<GetUserConfigApiRequest, Dictionary<string, string>>();

                    // Only the exact string "true" under "sendlogs" enables the row. A null
                    // response, a missing key or any other value leaves the flag unchanged.
                    if (userConfig != null && userConfig.ContainsKey("sendlogs") && userConfig["sendlogs"] == "true")
                    {
                        _sendLogsEnabled = true;
                    }
                }

                if (_sendLogsEnabled)
                {
                    InvokeOnMainThread(() =>
                    {
                        // The collection is bound to the view, so the row is added on the main
                        // thread.
                        SettingsItemsList.Add(new SettingsItem(Translation.diagnostics_sendlogs, null,
                            command: new MvxAsyncCommand(SendLogs)));
                    });
                }
            }
        }

        /// <summary>
        /// ReplaceWith swaps in the whole list at once, so any row already present would be
        /// dropped. The constructor calls this before OnAppearing can add the send-logs row.
        /// </summary>
        private void BuildSettingsList()
        {
            var settings = new List<SettingsItem>();

            settings.Add(new SettingsItem($"{Translation.about_app_version} {_clientInfo.Version}", null, null));
            // The terms URL is the API base URL followed by "/v1/documents/raldalia/terms". It is
            // formatted inside the command, so it uses BaseApiUrl's value at tap time.
            settings.Add(new SettingsItem(Translation.about_app_termsandconditions, subheader: null, command: new MvxCommand(
                () => OpenUrl(string.Format("{0}/v1/documents/raldalia/terms", _apiConstants.BaseApiUrl))), showDisclosure: true));

            settings.Add(new SettingsItem(Translation.about_app_privacy, subheader: null, command: new MvxCommand(
                () => OpenUrl(string.Format("{0}/v1/documents/raldalia/privacy", _apiConstants.BaseApiUrl))), showDisclosure: true));

            settings.Add(new SettingsItem(Translation.about_app_thirdparty, subheader: null, command: new MvxCommand(() => DoThirdPartySoftware()), showDisclosure: false));

            SettingsItemsList.ReplaceWith(settings);
        }

        private void OpenUrl(string url)
        {
            _webBrowser.ShowWebPage(url);
        }

        private void DoThirdPartySoftware()
        {
            ShowViewModel<ThirdPartySoftwareViewModel>();
        }

        /// <summary>
        /// Both outcomes show a dialog with the same title and button, with _userId formatted into
        /// the body. Only the body text differs between success and failure.
        /// </summary>
        private async Task SendLogs()
        {
            var success = await _logSender.SendLogsAsync();

            if (success)
            {
                Dialog.Show(Translation.diagnostics_sendlogs_dialogtitle,
                    string.Format(Translation.diagnostics_sendlogs_dialogbody_success, _userId),
                    Translation.general_ok);
            }
            else
            {
                Dialog.Show(Translation.diagnostics_sendlogs_dialogtitle,
                    string.Format(Translation.diagnostics_sendlogs_dialogbody_failure, _userId),
                    Translation.general_ok);
            }
        }
    }
}

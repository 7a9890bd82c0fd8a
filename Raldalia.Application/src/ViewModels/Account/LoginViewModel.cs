/*
 * Drives the account entry screen, where a user signs in or signs up with email and password, with
 * a phone number, or through an external login provider listed in app config. OnAppearing
 * refreshes config, fills LoginProviders and picks phone or email mode. Each editable property
 * recomputes a cached submit flag that enables or disables SubmitCommand. DoSubmit routes to
 * DoLogin or DoRegister by IsSignIn, and provider logins go through OnLoginProviderSelected and
 * the federated login flow; successful paths sign in through the user account and then hand off to
 * the startup workflow. IsBusy keeps these operations from overlapping, and a messenger
 * subscription taken in the constructor feeds the chosen dialing code back until OnClose disposes
 * it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Domain.DeltaModule.Api;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Raldalia.Core.Domain;
using Newtonsoft.Json;
using System.Globalization;

namespace Raldalia.Application.ViewModels.Account
{
    public class LoginViewModel
        : ViewModelBase
    {
        private readonly IApi _api;
        private readonly IDeviceInformation _deviceInfo;
        private readonly IDialog _dialog;
        private readonly IUserAccount _userAccount;
        private readonly IConfigManager _configManager;
        private readonly ILoginUIFactory _loginUIFactory;
        private readonly IFederatedLoginFlow _federatedLoginFlow;
        private readonly IStartupWorkflow _startupWorkflow;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Set only while a provider login runs in OnLoginProviderSelected and cleared in its
        /// finally block, so ActiveLoginUI is null at any other time.
        /// </summary>
        private ILoginUI _activeLoginUI;

        private string _name;
        private string _emailAddress;
        private string _password;
        private string _phoneNumber;
        private bool _signIn;
        /// <summary>
        /// Cached result of UpdateCanSubmit, read by CanSubmit; comparing against it lets
        /// RaiseCanExecuteChanged fire only on a real change.
        /// </summary>
        private bool _canSubmit;
        /// <summary>
        /// Filled by DoRegister from a default value or the IP lookup, then read by
        /// SetupRegisterRequest and the mobile RegisterRequest.
        /// </summary>
        private string _countryCode;
        /// <summary>
        /// Non-empty by default, so in the phone branch of UpdateCanSubmit a typed PhoneNumber
        /// alone is enough until the dialing code is replaced.
        /// </summary>
        private string _countryDialingCode = "+86";
        
        private bool _hasAgreedToTsAndCs;

        private bool _hasAgreedToMarketing;

        private bool _isMobileLogin;
        /// <summary>
        /// The token is kept so the subscription stays alive until OnClose disposes it.
        /// </summary>
        private IDisposable _messageSubscription;

        private MvxAsyncCommand<LoginProvider> _loginProviderSelectedCommand;
        private MvxAsyncCommand _submitCommand;
        private MvxCommand _toggleMarketingCommand;
        private MvxCommand _toggleTsAndCsCommand;
        private MvxCommand _showCountryCodesCommand;

        private ICommand _switchToSignInCommand;
        private ICommand _switchToSignUpCommand;
        private ICommand _forgottenPasswordCommand;

        /// <summary>
        /// Raised with the newly created login UI before the federated flow starts, so a listener
        /// can present that UI while the flow uses it.
        /// </summary>
        public event EventHandler<ILoginUI> FederatedLoginStarting;

        public MvxObservableCollection<LoginProvider> LoginProviders { get; } = new MvxObservableCollection<LoginProvider>();

        public LoginViewModel(
            IApi api,
            IDeviceInformation deviceInfo,
            IDialog dialog,
            IUserAccount userAccount,
            IConfigManager configManager,
            IStartupWorkflow startupWorkflow,
            ILoginUIFactory loginUIFactory,
            IFederatedLoginFlow federatedLoginFlow,
            IApiConstants apiConstants,
            IMvxMessenger messenger)
        {
            _api = api;
            _deviceInfo = deviceInfo;
            _dialog = dialog;
            _userAccount = userAccount;
            _configManager = configManager;
            _loginUIFactory = loginUIFactory;
            _federatedLoginFlow = federatedLoginFlow;
            _startupWorkflow = startupWorkflow;
            _messenger = messenger;
            
            // The document links are built once from the API base URL, with the path appended
            // directly after it.
            TermsUrl = string.Format("{0}/v1/documents/raldalia/terms", apiConstants.BaseApiUrl);
            PrivacyUrl = string.Format("{0}/v1/documents/raldalia/privacy", apiConstants.BaseApiUrl);

            _messageSubscription = _messenger.Subscribe<CountryCodeSelectedMessage>(OnCountryCodeSelected);
        }
        public override bool SupportsUpdatePrompt
        {
            get { return false; }
        }

        /// <summary>
        /// Commands are created lazily and cached, so every binding gets the same instance;
        /// SubmitCommand asks CanSubmit, which returns the cached flag rather than recomputing it.
        /// </summary>
        public MvxAsyncCommand SubmitCommand => _submitCommand ?? (_submitCommand = new MvxAsyncCommand(DoSubmit, CanSubmit));

        public ICommand ForgottenPasswordCommand => _forgottenPasswordCommand ?? (_forgottenPasswordCommand = new MvxCommand(DoForgottenPassword));
        
        public ICommand SwitchToSignInCommand => _switchToSignInCommand ?? (_switchToSignInCommand = new MvxCommand(OnSwitchToSignIn));

        public ICommand SwitchToSignUpCommand => _switchToSignUpCommand ?? (_switchToSignUpCommand = new MvxCommand(OnSwitchToSignUp));

        public string FederatedAccountHeaderText => IsSignIn ? Translation.login_federation_title : Translation.register_federation_title;

               /// <summary>
               /// Phone mode shows no header when signing in and the phone sign-up title when
               /// signing up; email mode always shows the email title.
               /// </summary>
               public string EmailAccountHeaderText => IsMobileLogin ? (IsSignIn ? string.Empty : Translation.signup_phone_title) : Translation.login_email_title;

        public string ContinueButtonText => IsSignIn ? Translation.login_submit_button : Translation.register_submit_button;
        
        /// <summary>
        /// Computed rather than stored, so it raises no change on its own; OnAppearing raises it
        /// after replacing the list.
        /// </summary>
        public bool FederatedLoginAvailable => LoginProviders.Count > 0;

        public string TermsUrl { get; set; }

        public string PrivacyUrl { get; set; }

        public bool IsMobileLogin
        {
            get { return _isMobileLogin; }
            set { SetProperty(ref _isMobileLogin, value); }
        }

        /// <summary>
        /// Depends on IsSignIn and IsMobileLogin, but neither setter notifies it; the switch
        /// handlers raise it explicitly.
        /// </summary>
        public bool PasswordResetEnabled => IsSignIn && !IsMobileLogin;

        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
                UpdateCanSubmit();
            }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                SetProperty(ref _emailAddress, value);
                UpdateCanSubmit();
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);
                UpdateCanSubmit();
            }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                SetProperty(ref _phoneNumber, value);
                UpdateCanSubmit();
            }
        }

        public string CountryDialingCode
        {
            get { return _countryDialingCode; }
            set
            {
                SetProperty(ref _countryDialingCode, value);
                UpdateCanSubmit();
            }
        }

        /// <summary>
        /// Changing mode also reruns UpdateCanSubmit, because sign-in does not need the terms
        /// agreement and sign-up does.
        /// </summary>
        public bool IsSignIn
        {
            get { return _signIn; }
            set
            {
                SetProperty(ref _signIn, value);
                UpdateCanSubmit();
            }
        }

        public bool HasAgreedToMarketing
        {
            get { return _hasAgreedToMarketing; }
            set
            {
                SetProperty(ref _hasAgreedToMarketing, value);
                UpdateCanSubmit();
            }
        }

        public bool HasAgreedToTsAndCs
        {
            get { return _hasAgreedToTsAndCs; }
            set
            {
                SetProperty(ref _hasAgreedToTsAndCs, value);
                UpdateCanSubmit();
            }
        }

        public ILoginUI ActiveLoginUI => _activeLoginUI;

        public override bool SupportsMiniPlayer
        {
            get { return false; }
        }

        public MvxAsyncCommand<LoginProvider> LoginProviderSelectedCommand => _loginProviderSelectedCommand ?? (_loginProviderSelectedCommand = new MvxAsyncCommand<LoginProvider>(OnLoginProviderSelected));

        public MvxCommand ToggleTsAndCsCommand => _toggleTsAndCsCommand ?? (_toggleTsAndCsCommand = new MvxCommand(() => HasAgreedToTsAndCs = !HasAgreedToTsAndCs));

        public MvxCommand ToggleMarketingCommand => _toggleMarketingCommand ?? (_toggleMarketingCommand = new MvxCommand(() => HasAgreedToMarketing = !HasAgreedToMarketing));

        public MvxCommand ShowCountryCodesCommand => _showCountryCodesCommand ?? (_showCountryCodesCommand = new MvxCommand(() => ShowViewModel<CountryDialingCodeViewModel>()));
        
        protected override bool ShouldLoadConfig => false;

        public bool CanSubmit()
        {
            return _canSubmit;
        }
        
        /// <summary>
        /// Stops the startup timer, then refreshes config and rebuilds the screen's provider list
        /// and mode from it.
        /// </summary>
        public override async Task OnAppearing()
        {
            Timer.StopTimer(TimerKey.Startup, "startup");

            await base.OnAppearing();

            // The busy check follows the base call, so overlapping appearances still run the base
            // logic but skip the reload.
            if (IsBusy)
                return;
            IsBusy = true;

            await _configManager.RefreshIfRequired(false);

            // The list is replaced only when config has providers, so an empty or missing list
            // leaves the previous contents in place; providers the factory cannot handle are
            // dropped.
            if (_configManager.AppConfig?.LoginProviders?.Any() == true)
            {
                LoginProviders.ReplaceWith(_configManager.AppConfig.LoginProviders
                    .Where(x => _loginUIFactory.IsProviderSupported(x.Id)));
            }
            // A config error is reported even when cached config was usable, through the shared
            // API error handler.
            if (_configManager.ErrorGettingConfig)
            {
                HandleApiError(new ApiErrorInfo { Error = _configManager.LastConfigError.Value });
            }

            // Null config falls back to email mode.
            IsMobileLogin = _configManager.AppConfig != null && _configManager.AppConfig.IsMobileLoginTerritory;
            
            // The computed properties above do not notify by themselves, so the view is told to
            // re-read them here.
            RaisePropertyChanged(() => LoginProviders);
            RaisePropertyChanged(() => FederatedLoginAvailable);
            RaisePropertyChanged(() => EmailAccountHeaderText);
            
            IsBusy = false;
        }

        protected override void OnClose()
        {
            base.OnClose();

            // Disposing the token ends dialing code updates; setting the field null makes a
            // repeated close harmless.
            _messageSubscription?.Dispose();
            _messageSubscription = null;
        }
        
        /// <summary>
        /// Submission needs either email plus password or dialing code plus phone number, and
        /// sign-up also needs the terms agreement. For example, signing up with both email fields
        /// filled gives false until HasAgreedToTsAndCs turns true, which flips the flag and raises
        /// CanExecuteChanged once. The phone branch is checked whatever IsMobileLogin is.
        /// </summary>
        private void UpdateCanSubmit()
        {
            var canSubmit = ((!string.IsNullOrEmpty(EmailAddress) && !string.IsNullOrEmpty(Password))
                            || (!string.IsNullOrEmpty(CountryDialingCode) && !string.IsNullOrEmpty(PhoneNumber)))
                            && (IsSignIn || HasAgreedToTsAndCs);
            if (canSubmit != _canSubmit)
            {
                _canSubmit = canSubmit;
                SubmitCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Asks the user to accept the terms first; cancelling returns without setting IsBusy or
        /// starting a login.
        /// </summary>
        private async Task OnLoginProviderSelected(LoginProvider provider)
        {
            if (IsBusy)
                return;

            var links = new System.Collections.Generic.Dictionary<string, int[]>();
            var str = StringUtilities.Linkify(Translation.register_termsandconditions, out links);
            if (await _dialog.Confirm(Translation.register_terms_message_title, str, Translation.register_termsandconditions_agree, Translation.general_cancel))
            {
                IsBusy = true;
                try
                {
                    _activeLoginUI = _loginUIFactory.Create(provider.Id);

                    {
                        // Copying the delegate to a local keeps a handler removed between the null
                        // check and the call from causing a null dereference.
                        var handler = FederatedLoginStarting;
                        if (handler != null) handler(this, _activeLoginUI);
                    }

                    EventBus.Raise(new FederatedLoginStartedEvent(provider.Id));
                    // The outcome comes back as a result value, so the switch below decides
                    // navigation, error dialogs and whether IsBusy is cleared.
                    var result = await _federatedLoginFlow.Login(_api, _activeLoginUI, provider.Id, provider.Scopes, _deviceInfo.UniqueIdentifier);
                    switch (result.Result)
                    {
                        case FederatedLoginResult.ResultType.Success:
                            // On success IsBusy is not reset here, so the screen stays busy while
                            // the startup workflow moves on.
                            await OnFederatedLoginSuccess(result.Credentials, result.IsNewAccount);
                            break;
                        case FederatedLoginResult.ResultType.Failed:
                        case FederatedLoginResult.ResultType.AccountExists:
                            // Failures already reported by the flow are not shown a second time.
                            IsBusy = false;
                            if (!result.IsErrorHandled)
                                OnFederatedLoginFailure(result);
                            break;
                        case FederatedLoginResult.ResultType.DialogError:
                            IsBusy = false;
                            // Hack: delay showing this dialog as the service login UI can sometimes take
                            // a significant length of time to dismiss when failing.
                            await Task.Delay(1000);
                            InvokeOnMainThread(() => _dialog.Show(Translation.ftu_signin_failed_messagetitle, result.ErrorInformation ?? Translation.ftu_signin_unknownerror, Translation.general_ok));
                            break;
                        default:
                            IsBusy = false;
                            // Hack: delay showing this dialog as the service login UI can sometimes take
                            // a significant length of time to dismiss when failing.
                            await Task.Delay(1000);
                            InvokeOnMainThread(() => _dialog.Show(Translation.ftu_signin_failed_messagetitle, result.ErrorInformation ?? Translation.ftu_signin_unknownerror, Translation.general_ok));
                            break;
                    }
                }
                catch
                {
                    // Only unexpected exceptions reach here; busy is cleared so the screen stays
                    // usable, and the exception is rethrown to the caller.
                    IsBusy = false;
                    throw;
                }
                finally
                {
                    // Runs on every outcome, including success and exceptions.
                    _activeLoginUI = null;
                }
            }
        }

        /// <summary>
        /// Signs in with the returned credentials first, since both workflow steps follow an
        /// authenticated session; the new-account flag selects registration or login handling.
        /// </summary>
        private async Task OnFederatedLoginSuccess(UserCredentials accessToken, bool isNewAccount)
        {
            await _userAccount.SignIn(accessToken);

            if (isNewAccount)
            {
                await _startupWorkflow.OnRegistered();
            }
            else
            {
                await _startupWorkflow.OnLoggedIn();
            }
        }

        /// <summary>
        /// An AccountExists result gets the already-registered message; any other result shows its
        /// own error text, or a generic one when it has none.
        /// </summary>
        private void OnFederatedLoginFailure(FederatedLoginResult response)
        {
            Logger.Error($"Federated login failure: {response?.Result} {response?.ErrorInformation}");

            if (response != null && response.Result == FederatedLoginResult.ResultType.AccountExists)
            {
                InvokeOnMainThread(() => _dialog.Show(Translation.ftu_signin_failed_messagetitle, Translation.ftu_signin_already_registered, Translation.general_ok));
            }
            else
            {
                InvokeOnMainThread(() => _dialog.Show(Translation.ftu_signin_failed_messagetitle, response?.ErrorInformation ?? Translation.ftu_signin_unknownerror, Translation.general_ok));
            }
        }

        /// <summary>
        /// Chosen by the current mode at the moment the command runs.
        /// </summary>
        private Task DoSubmit() => IsSignIn ? DoLogin() : DoRegister();

        private async Task DoLogin()
        {
            IsBusy = true;

            // Phone login only starts verification here; the server's bool reply decides whether
            // to move to the verification screen. The captured error is not used to pick the
            // message.
            if (IsMobileLogin)
            {
                ApiErrorInfo<StartMobileLoginApiRequest.Error> error = null;
                if (await _api.MakeRequest<StartMobileLoginApiRequest, bool, ApiErrorInfo<StartMobileLoginApiRequest.Error>>(
                    SetupLoginRequest,
                    err => error = err))
                {
                    // The number is sent as dialing code followed directly by the digits, for
                    // example "+86" and "5550100" become "+865550100".
                    ShowViewModel<VerifyMobileNumberViewModel>(new { mobileNumber = $"{CountryDialingCode}{PhoneNumber}" });
                }
                else
                {
                    Dialog.Show(Translation.general_errordialog_title, Translation.ftu_signin_unknownerror, Translation.general_ok);
                }
            }
            else
            {
                // A null result means failure; the error callback does nothing, so the generic
                // dialog below is the only feedback.
                var credentials = await _api.MakeRequest<LoginRequest, UserCredentials, LoginError>(
                    SetupLoginRequest,
                    err => 
                    {

                    });
                if (credentials != null)
                {
                    await _userAccount.SignIn(credentials);

                    

                    Logger.Error("Cur local language is : " + CultureInfo.CurrentCulture.Name);

                    // A current culture name starting with "zh", in any case, such as "zh-CN",
                    // goes to the guide flow marked as an existing user instead of the normal
                    // post-login step.
                    if (CultureInfo.CurrentCulture.Name.StartsWith("zh", StringComparison.CurrentCultureIgnoreCase)) {
                        _startupWorkflow.SetIsNewUser(false);
                        _startupWorkflow.NavigateToGuide();
                    } else {
                        await _startupWorkflow.OnLoggedIn();
                    }
                    // Returning early leaves IsBusy set while navigation takes over; only the
                    // failure paths fall through to clear it.
                    return;
                }
                else
                {
                    Dialog.Show(Translation.ftu_signin_failed_messagetitle, Translation.ftu_signin_unknownerror, Translation.general_ok);
                }
            }
            
            IsBusy = false;
        }
        
        /// <summary>
        /// The overload is picked by the request type given to MakeRequest, so phone and email
        /// logins each get their own setup.
        /// </summary>
        private void SetupLoginRequest(StartMobileLoginApiRequest request)
        {
            request.MobileNumber = $"{CountryDialingCode}{PhoneNumber}";
            request.Scope = "all";
        }
        
        private void SetupLoginRequest(LoginRequest request)
        {
            request.Username = EmailAddress;
            request.Password = Password;
            request.DeviceId = _deviceInfo.UniqueIdentifier;
            request.Scope = "all";
        }
        
        private void DoForgottenPassword()
        {
            ShowViewModel<ForgottenPasswordViewModel>();
        }

        /// <summary>
        /// The country code starts from a fixed default and is replaced by the IP lookup when it
        /// returns a non-empty country, so a failed lookup still lets registration go on.
        /// </summary>
        private async Task DoRegister()
        {
            IsBusy = true;

            _countryCode = "gb";
            var ipLookup = await _api.MakeRequest<IpMapApiRequest, IpLookupInfo>();
            if (ipLookup != null && !string.IsNullOrEmpty(ipLookup.Country))
            {
                _countryCode = ipLookup.Country;
            }

            if (IsMobileLogin)
            {
                // Phone sign-up sends no request here; it is built locally and passed on as a JSON
                // string so the confirmation screen can submit it later.
                var request = new RegisterRequest
                {
                    MobileNumber = $"{CountryDialingCode}{PhoneNumber}",
                    CountryCode = _countryCode,
                    FirstName = NameUtils.GetFirstNameFromName(Name),
                    LastName = NameUtils.GetLastNameFromName(Name)
                };

                ShowViewModel<ConfirmMobileNumberViewModel>(new
                {
                    registerRequest = JsonConvert.SerializeObject(request)
                });
            }
            else
            {
                // Email sign-up registers directly; on failure OnRegistrationError shows the
                // reason and a null result falls through to clear IsBusy.
                var registration = await _api.MakeRequest<RegisterRequest, RegistrationResult, RegistrationError>(
                SetupRegisterRequest,
                OnRegistrationError);
                if (registration != null)
                {
                    await _userAccount.SignIn(registration.Credentials);

                    // Same culture rule as login, but the guide is told the user is new.
                    if (CultureInfo.CurrentCulture.Name.StartsWith("zh", StringComparison.CurrentCultureIgnoreCase)) {
                        _startupWorkflow.SetIsNewUser(true);
                        _startupWorkflow.NavigateToGuide();
                    } else {
                        await _startupWorkflow.OnRegistered();
                    }

                    return;
                }
            }
            
            IsBusy = false;
        }

        /// <summary>
        /// Maps the server's reason to a message; the dialog goes through the main thread because
        /// the callback may not run on the UI thread.
        /// </summary>
        private void OnRegistrationError(RegistrationError error)
        {
            switch (error.ErrorReason)
            {
                case RegistrationError.Reason.AccountExists:
                    InvokeOnMainThread(() => Dialog.Show(Translation.ftu_register_failed_messagetitle, Translation.ftu_register_accountexists, Translation.general_ok));
                    break;
                case RegistrationError.Reason.PasswordInvalid:
                    InvokeOnMainThread(() => Dialog.Show(Translation.ftu_register_failed_messagetitle, Translation.ftu_register_passwordinvalid, Translation.general_ok));
                    break;
                default:
                    InvokeOnMainThread(() => Dialog.Show(Translation.ftu_register_failed_messagetitle, Translation.ftu_register_unknownerror, Translation.general_ok));
                    break;
            }
        }

        private void SetupRegisterRequest(RegisterRequest request)
        {
            if (IsMobileLogin)
            {
                request.MobileNumber = $"{CountryDialingCode}{PhoneNumber}";
            }
            else
            {
                request.Email = EmailAddress;
                request.Password = Password;
            }

            // Device, scope and country are set for both branches; _countryCode must already be
            // filled by DoRegister.
            request.DeviceId = _deviceInfo.UniqueIdentifier;
            request.Scope = "all";
            request.CountryCode = _countryCode;


            // The name is split into first and last parts, and each is assigned only when not
            // null, so a missing part keeps the request's own value.
            var firstname = NameUtils.GetFirstNameFromName(Name);
            var lastname = NameUtils.GetLastNameFromName(Name);
            if (firstname != null)
                request.FirstName = firstname;
            if (lastname != null)
                request.LastName = lastname;
        }
        
        /// <summary>
        /// The guard keeps a repeated tap from re-raising notifications; the computed texts depend
        /// on IsSignIn and do not notify by themselves.
        /// </summary>
        private void OnSwitchToSignIn()
        {
            if (!IsSignIn)
            {
                IsSignIn = true;
                RaisePropertyChanged(() => FederatedAccountHeaderText);
                RaisePropertyChanged(() => ContinueButtonText);
                RaisePropertyChanged(() => PasswordResetEnabled);
                RaisePropertyChanged(() => EmailAccountHeaderText);
            }
        }
        
        /// <summary>
        /// Mirror of the sign-in switch; going to sign-up reruns UpdateCanSubmit, so submit stays
        /// disabled until the terms are accepted.
        /// </summary>
        private void OnSwitchToSignUp()
        {
            if (IsSignIn)
            {
                IsSignIn = false;
                RaisePropertyChanged(() => FederatedAccountHeaderText);
                RaisePropertyChanged(() => ContinueButtonText);
                RaisePropertyChanged(() => PasswordResetEnabled);
                RaisePropertyChanged(() => EmailAccountHeaderText);
            }
        }

        /// <summary>
        /// A null message gives a null dialing code, which blocks the phone branch of
        /// UpdateCanSubmit until another code is chosen.
        /// </summary>
        private void OnCountryCodeSelected(CountryCodeSelectedMessage message)
        {
            CountryDialingCode = message?.SelectedItem.Value;
        }
    }
}

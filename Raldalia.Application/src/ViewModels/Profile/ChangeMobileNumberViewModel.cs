/*
 * Lets the user change their mobile number and confirm it with a six-digit code, and the same
 * verification screen also finishes mobile login and registration. ChangeMobileNumberViewModel
 * validates a dialing code and number, sends them with UpdateUserDetailsApiRequest and, on
 * success, opens VerifyMobileNumberViewModel in ChangeNumber mode with the joined number. That
 * view model enables submit once all six digit fields hold one digit each. Depending on the Mode
 * given to Init, it then either verifies the code or logs in. After a verified change it publishes
 * MobileNumberVerifiedMessage, which the first view model handles by closing itself, while dialing
 * codes arrive as CountryCodeSelectedMessage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Infrastructure.Api;
using Raldalia.Application.ViewModels.Account;
using MvvmCross.Plugins.Messenger;
using Raldalia.Core.Domain.Strings;
using System.Text.RegularExpressions;

namespace Raldalia.Application.ViewModels.Profile
{
	public class ChangeMobileNumberViewModel : ViewModelBase
	{
		readonly IApi _api;
		readonly IMvxMessenger _messenger;

		/// <summary>
		/// A dialing code must be a plus sign followed by one or more digits, e.g. "+44"; "44" or
		/// "+" alone fails.
		/// </summary>
		readonly Regex _countryCodeValidationRegex = new Regex(@"^\+\d+$");
		/// <summary>
		/// The local number must be digits only, with no spaces or separators; an empty string
		/// fails because of the + quantifier.
		/// </summary>
		readonly Regex _phoneValidationRegex = new Regex(@"^\d+$");

		/// <summary>
		/// Starts as "+86" so only the number has to be typed; a selected country code replaces it
		/// through OnCountryCodeSelected.
		/// </summary>
		string _countryDialingCode = "+86";
		string _newPhoneNumber = string.Empty;
		string _errorMessage;
		/// <summary>
		/// Cached result of the last validation; CanSubmit returns it so the command does not rerun
		/// the regexes on every query.
		/// </summary>
		bool _canSubmit;

		IDisposable _messageSubscription;
		IDisposable _verifiedSubscription;

		MvvmCross.Core.ViewModels.MvxAsyncCommand _submitCommand;
		MvvmCross.Core.ViewModels.MvxCommand _showCountryCodesCommand;

		public ChangeMobileNumberViewModel(IApi api, IMvxMessenger messenger)
		{
			_api = api;
			_messenger = messenger;
			_messageSubscription = _messenger.Subscribe<CountryCodeSelectedMessage>(OnCountryCodeSelected);
			_verifiedSubscription = _messenger.Subscribe<MobileNumberVerifiedMessage>(OnMobileNumberVerified);

			ViewTitle = Translation.changemobile_viewtitle;
		}

		public MvvmCross.Core.ViewModels.MvxAsyncCommand SubmitCommand
		{
			// Created lazily on first read; the third argument disallows concurrent executions, so
			// a second tap while a request is in flight does not send another.
			get { return _submitCommand ?? (_submitCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand(OnSubmit, CanSubmit, false)); }
		}

		public MvvmCross.Core.ViewModels.MvxCommand ShowCountryCodesCommand
		{
			get { return _showCountryCodesCommand ?? (_showCountryCodesCommand = new MvvmCross.Core.ViewModels.MvxCommand(() => ShowViewModel<CountryDialingCodeViewModel>())); }
		}

		public string CountryDialingCode
		{
			get { return _countryDialingCode; }
			set
			{
				SetProperty(ref _countryDialingCode, value);
				// Each edit revalidates both fields, because submit depends on the pair and not on
				// this value alone.
				UpdateCanSubmit();
			}
		}

		public string NewPhoneNumber
		{
			get { return _newPhoneNumber; }
			set
			{
				SetProperty(ref _newPhoneNumber, value);
				UpdateCanSubmit();
			}
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { SetProperty(ref _errorMessage, value); }
		}

		bool CanSubmit()
		{
			return _canSubmit;
		}

		void UpdateCanSubmit()
		{
			// Example: "+44" and "7700900" both match, so submit turns on; clearing the number
			// makes the second regex fail and turns it off.
			var canSubmit = _countryCodeValidationRegex.IsMatch(CountryDialingCode) && _phoneValidationRegex.IsMatch(NewPhoneNumber);
			// CanExecuteChanged is raised only when the result flips, not on every keystroke.
			if (canSubmit != _canSubmit)
			{
				_canSubmit = canSubmit;
				SubmitCommand.RaiseCanExecuteChanged();
			}
		}

		async Task OnSubmit()
		{
			var error = default(RegistrationError);
			// The error callback stores the failure reason into error, and the bool result decides
			// which branch below runs.
			var success = await _api.MakeRequest<UpdateUserDetailsApiRequest, bool, RegistrationError>(SetupRequest, err => error = err, cancellationToken: default(System.Threading.CancellationToken));
			if (success)
			{
				// The verify screen gets the dialing code and number joined with no separator,
				// e.g. "+44" and "7700900" become "+447700900", the same string SetupRequest
				// sends.
				ShowViewModel<VerifyMobileNumberViewModel>(VerifyMobileNumberViewModel.GetParameters(VerifyMobileNumberViewModel.Mode.ChangeNumber, $"{CountryDialingCode}{NewPhoneNumber}"));
			}
			else if (error.ErrorReason == RegistrationError.Reason.NumberAlreadyUsed)
			{
				// Only the NumberAlreadyUsed reason gets its own message; any other failure shows
				// the generic service error below.
				ErrorMessage = Translation.changemobile_numberalreadyused;
			}
			else
			{
				ErrorMessage = Translation.general_playbackerror_serviceerror;
			}
		}

		void SetupRequest(UpdateUserDetailsApiRequest req)
		{
			req.MobileNumber = $"{CountryDialingCode}{NewPhoneNumber}";
		}

		void OnCountryCodeSelected(CountryCodeSelectedMessage message)
		{
			// Assigned through the property rather than the field, so the new code is revalidated
			// and submit is enabled or disabled to match.
			CountryDialingCode = message?.SelectedItem.Value;
		}

		// This will happen when the user enters a correct code for their new number
		void OnMobileNumberVerified(MobileNumberVerifiedMessage msg)
		{
			// Closing here takes this screen off the stack behind the verify screen, which closes
			// itself after its success dialog.
			Close(this);
		}
	}

	public class VerifyMobileNumberViewModel : ViewModelBase
	{
		readonly IApi _api;
		readonly Teltetec.Core.Infrastructure.Environment.IDeviceInformation _deviceInfo;
		readonly Teltetec.Core.Domain.Account.Model.IUserAccount _userAccount;
		readonly Services.IStartupWorkflow _startupWorkflow;
		readonly IMvxMessenger _messenger;

		MvvmCross.Core.ViewModels.MvxAsyncCommand _resendCodeCommand;
		MvvmCross.Core.ViewModels.MvxAsyncCommand _submitCommand;

		/// <summary>
		/// Set by Init from the navigation parameters; it picks both the submit path and the
		/// request that resend uses.
		/// </summary>
		Mode _mode;
		string _mobileNumber;
		/// <summary>
		/// True only while all six digit fields hold exactly one digit; drives SubmitCommand's
		/// can-execute.
		/// </summary>
		bool _canSubmit;

		public enum Mode
		{
			Login,
			Registration,
			ChangeNumber
		}

		public VerifyMobileNumberViewModel(IApi api, Teltetec.Core.Infrastructure.Environment.IDeviceInformation deviceInfo, Teltetec.Core.Domain.Account.Model.IUserAccount userAccount, Services.IStartupWorkflow startupWorkflow, IMvxMessenger messenger)
		{
			_api = api;
			_deviceInfo = deviceInfo;
			_userAccount = userAccount;
			_startupWorkflow = startupWorkflow;
			_messenger = messenger;

			ViewTitle = Translation.verifymobile_viewtitle;
		}

		public MvvmCross.Core.ViewModels.MvxAsyncCommand ResendCodeCommand
		{
			get { return _resendCodeCommand ?? (_resendCodeCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand(OnResendCode)); }
		}

		public MvvmCross.Core.ViewModels.MvxAsyncCommand SubmitCommand
		{
			get { return _submitCommand ?? (_submitCommand = new MvvmCross.Core.ViewModels.MvxAsyncCommand(OnSubmit, () => _canSubmit)); }
		}

		public string IntroText { get; set; }

		public string Digit1
		{
			get { return _digit1; }
			set
			{
				// Only the last character is kept, so typing "7" into a field showing "3" (value
				// "37") leaves "7", and an empty value clears the field; the other five digit
				// setters follow the same rule.
				_digit1 = value.Length > 0 ? value.Substring(value.Length - 1, 1) : string.Empty;
				RaisePropertyChanged("Digit1");
				UpdateCanSubmit();
			}
		}

		string _digit1;

		public string Digit2
		{
			get { return _digit2; }
			set
			{
				_digit2 = value.Length > 0 ? value.Substring(value.Length - 1, 1) : string.Empty;
				RaisePropertyChanged("Digit2");
				UpdateCanSubmit();
			}
		}

		string _digit2;

		public string Digit3
		{
			get { return _digit3; }
			set
			{
				_digit3 = value.Length > 0 ? value.Substring(value.Length - 1, 1) : string.Empty;
				RaisePropertyChanged("Digit3");
				UpdateCanSubmit();
			}
		}

		string _digit3;

		public string Digit4
		{
			get { return _digit4; }
			set
			{
				_digit4 = value.Length > 0 ? value.Substring(value.Length - 1, 1) : string.Empty;
				RaisePropertyChanged("Digit4");
				UpdateCanSubmit();
			}
		}

		string _digit4;

		public string Digit5
		{
			get { return _digit5; }
			set
			{
				_digit5 = value.Length > 0 ? value.Substring(value.Length - 1, 1) : string.Empty;
				RaisePropertyChanged("Digit5");
				UpdateCanSubmit();
			}
		}

		string _digit5;

		public string Digit6
		{
			get { return _digit6; }
			set
			{
				_digit6 = value.Length > 0 ? value.Substring(value.Length - 1, 1) : string.Empty;
				RaisePropertyChanged("Digit6");
				UpdateCanSubmit();
			}
		}

		string _digit6;

		public IMvxMessenger Messenger
		{
			get { return _messenger; }
		}

		public static object GetParameters(Mode mode, string mobileNumber)
		{
			// The anonymous object's property names, mode and mobileNumber, match Init's parameter
			// names, which is how navigation hands them over.
			return new { mode, mobileNumber };
		}

		public void Init(Mode mode, string mobileNumber)
		{
			_mode = mode;
			_mobileNumber = mobileNumber;
			IntroText = string.Format(Translation.signup_phone_verification_entercode, mobileNumber);
		}

		public void UpdateCanSubmit()
		{
			// Null fields count as empty and fail, e.g. "1","2","3","4","5" with an empty sixth
			// field keeps submit off.
			var canSubmit = new[] { Digit1, Digit2, Digit3, Digit4, Digit5, Digit6 }.All(d => System.Text.RegularExpressions.Regex.IsMatch(d ?? string.Empty, @"^\d$"));
			if (canSubmit != _canSubmit)
			{
				_canSubmit = canSubmit;
				SubmitCommand.RaiseCanExecuteChanged();
			}
		}

		async Task OnResendCode()
		{
			// A changed number is re-sent through the same UpdateUserDetailsApiRequest that
			// produced the first code; login and registration restart mobile login instead.
			if (_mode == Mode.ChangeNumber)
			{
				Teltetec.Core.Domain.Account.Api.RegistrationError error = null;
				if (await _api.MakeRequest<UpdateUserDetailsApiRequest, bool, Teltetec.Core.Domain.Account.Api.RegistrationError>(req =>
				{
					req.MobileNumber = _mobileNumber;
				}, err => { error = err; }))
				{
					// Show success message
					InvokeOnMainThread(() => { Dialog.Show(Translation.verifymobile_coderesent_title, string.Format(Translation.verifymobile_coderesent_body, _mobileNumber), Translation.general_ok); });
				}
			}
			else
			{
				Teltetec.Core.Infrastructure.Api.ApiErrorInfo<StartMobileLoginApiRequest.Error> error = null;
				if (await _api.MakeRequest<StartMobileLoginApiRequest, bool, Teltetec.Core.Infrastructure.Api.ApiErrorInfo<StartMobileLoginApiRequest.Error>>(SetupStartLoginRequest, err => { error = err; }))
				{
					// The confirmation appears only when the request succeeds; a failed resend
					// shows nothing. The dialog is posted to the main thread because UI work may
					// not run on the continuation's thread.
					InvokeOnMainThread(() => { Dialog.Show(Translation.verifymobile_coderesent_title, string.Format(Translation.verifymobile_coderesent_body, _mobileNumber), Translation.general_ok); });
				}
			}
		}

		async Task OnSubmit()
		{
			// The six fields are joined in order, e.g. "1","2","3","4","5","6" gives "123456";
			// UpdateCanSubmit has already ensured each holds one digit.
			var code = string.Join(string.Empty, new[] { Digit1, Digit2, Digit3, Digit4, Digit5, Digit6 });

			if (_mode == Mode.ChangeNumber)
			{
				Teltetec.Core.Infrastructure.Api.ApiErrorInfo<Teltetec.Core.Domain.Account.Api.VerifyMobileNumberApiRequest.Error> verifyError = null;

				if (await _api.MakeRequest<Teltetec.Core.Domain.Account.Api.VerifyMobileNumberApiRequest, bool, Teltetec.Core.Infrastructure.Api.ApiErrorInfo<Teltetec.Core.Domain.Account.Api.VerifyMobileNumberApiRequest.Error>>(req =>
				{
					req.MobileNumber = _mobileNumber;
					req.Code = code;
				}, err => { verifyError = err; }))
				{
					// The hint closes the change screen, the message lets it close itself too, and
					// this screen stays until the user dismisses the success dialog, whose
					// callback closes it.
					ChangePresentation(new CloseViewModelPresentationHint(typeof(ChangeMobileNumberViewModel)));
					_messenger.Publish(new MobileNumberVerifiedMessage(this));

					InvokeOnMainThread(() => { Dialog.Show(Translation.changemobile_success_title, Translation.changemobile_success_body, Translation.general_ok, () => Close(this)); });
				}
				else
				{
					InvokeOnMainThread(() => { Dialog.Show(Translation.general_errordialog_title, Translation.general_playbackerror_serviceerror, Translation.general_ok); });
				}
			}
			else
			{
				var error = default(Teltetec.Core.Domain.Account.Api.LoginError);
				var credentials = await _api.MakeRequest<Teltetec.Core.Domain.Account.Api.LoginRequest, Teltetec.Core.Infrastructure.Authentication.UserCredentials, Teltetec.Core.Domain.Account.Api.LoginError>(req => SetupLoginRequest(req, code), err => error = err, default(System.Threading.CancellationToken));
				// The code treats a null result as failure and reads the reason from error.
				if (credentials != null)
				{
					await _userAccount.SignIn(credentials);

					// For Chinese cultures, users are directed to the guide
					if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("zh", StringComparison.CurrentCultureIgnoreCase))
					{
						// Culture names such as "zh-CN" match the prefix test; the guide is told
						// the user is new only in Registration mode.
						_startupWorkflow.SetIsNewUser(_mode == Mode.Registration);
						_startupWorkflow.NavigateToGuide();
					}
					else
					{
						// ChangeNumber never reaches this branch because it is handled above.
						if (_mode == Mode.Login)
							await _startupWorkflow.OnLoggedIn();
						else if (_mode == Mode.Registration)
							await _startupWorkflow.OnRegistered();
					}
				}
				else
				{
					// Only a wrong code gets a specific message telling the user to retype; every
					// other failure shows the generic service error.
					if (error.ErrorReason == Teltetec.Core.Domain.Account.Api.LoginError.Reason.IncorrectMobileVerificationCode)
					{
						InvokeOnMainThread(() => { Dialog.Show(Translation.general_errordialog_title, Translation.verifymobile_incorrectcode_body, Translation.general_ok); });
					}
					else
					{
						InvokeOnMainThread(() => { Dialog.Show(Translation.general_errordialog_title, Translation.general_playbackerror_serviceerror, Translation.general_ok); });
					}
				}
			}
		}

		void SetupStartLoginRequest(StartMobileLoginApiRequest request)
		{
			// Spaces are stripped before sending, e.g. "+44 7700 900" becomes "+447700900".
			request.MobileNumber = _mobileNumber.Replace(" ", string.Empty);
			request.Scope = "all";
		}

		void SetupLoginRequest(Teltetec.Core.Domain.Account.Api.LoginRequest req, string code)
		{
			req.MobileVerificationCode = code;
			req.MobileNumber = _mobileNumber.Replace(" ", string.Empty);
			// The login carries the code, the space-free number and the device's unique identifier
			// together.
			req.DeviceId = _deviceInfo.UniqueIdentifier;
		}
	}

	public class MobileNumberVerifiedMessage : MvxMessage
	{
		public MobileNumberVerifiedMessage(object sender) : base(sender)
		{
		}
	}
}

/*
 * Takes a registration request passed in as JSON, shows its mobile number, and on confirmation
 * sends a registration call through the API. Init must first receive a non-null string, because
 * both the request builder and the follow-up navigation read the deserialized request. A reply
 * with SmsSent set closes this screen and opens mobile-number verification in registration mode.
 * Any other non-null reply, and any error passed to the error callback, shows a failure dialog on
 * the main thread.
 */
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Environment;
using Newtonsoft.Json;
using MvvmCross.Core.ViewModels;
using Raldalia.Core.Domain.Strings;
using Raldalia.Application.ViewModels.Profile;

namespace Raldalia.Application.ViewModels.Account
{

    public class ConfirmMobileNumberViewModel : ViewModelBase
    {

        private readonly IApi _api;
        private readonly IDeviceInformation _deviceInfo;
        private string _mobileNumber;
        private RegisterRequest _registerRequest;
        private MvxAsyncCommand _confirmCommand;

        public ConfirmMobileNumberViewModel(IApi api, IDeviceInformation deviceInfo)
        {
            _api = api;
            _deviceInfo = deviceInfo;
        }


        public override bool SupportsUpdatePrompt
        {
            get { return false; }
        }

        public override bool SupportsMiniPlayer
        {
            get { return false; }
        }

        public MvxAsyncCommand ConfirmCommand
        {
            // The command is created on first access and the same instance is returned afterwards.
            get { return _confirmCommand ?? (_confirmCommand = new MvxAsyncCommand(DoRegister)); }
        }

        public string MobileNumber
        {
            get { return _mobileNumber; }
            set { SetProperty(ref _mobileNumber, value); }
        }

        /// <summary>
        /// The argument is the JSON form of a RegisterRequest; a null argument leaves both the
        /// stored request and MobileNumber unset.
        /// </summary>
        public void Init(string registerRequest)
        {
            if (registerRequest != null)
            {
                this._registerRequest = JsonConvert.DeserializeObject<RegisterRequest>(registerRequest);
                MobileNumber = _registerRequest.MobileNumber;
            }
        }

        private async Task DoRegister()
        {
            // The API fills a new RegisterRequest through SetupRegisterRequest and routes a
            // RegistrationError to OnRegistrationError; only a non-null result is handled below.
            var result = await _api.MakeRequest<RegisterRequest, RegistrationResult, RegistrationError>(SetupRegisterRequest, OnRegistrationError);

            if (result != null)
            {
                if (result.SmsSent)
                {
                    Close(this);
                    // The anonymous object's properties become the navigation parameters of the
                    // verification screen.
                    ShowViewModel<VerifyMobileNumberViewModel>(new
                    {
                        mode = VerifyMobileNumberViewModel.Mode.Registration,
                        mobileNumber = _registerRequest.MobileNumber
                    });
                }
                else
                {
                    // The dialog is posted to the main thread because this point follows an await
                    // and may not be on the UI thread.
                    InvokeOnMainThread(() => { Dialog.Show(Translation.ftu_register_failed_messagetitle, Translation.ftu_register_unknownerror, Translation.general_ok); });
                }
            }

        }

        private void OnRegistrationError(RegistrationError error)
        {
            // An existing account gets its own message; every other reason falls back to the
            // generic unknown-error text.
            switch (error.ErrorReason)
            {
                case RegistrationError.Reason.ExistingAccount:
                    InvokeOnMainThread(() => { Dialog.Show(Translation.ftu_register_failed_messagetitle, Translation.changemobile_numberalreadyused, Translation.general_ok); });
                    break;
                default:
                    InvokeOnMainThread(() => { Dialog.Show(Translation.ftu_register_failed_messagetitle, Translation.ftu_register_unknownerror, Translation.general_ok); });
                    break;
            }
        }

        private void SetupRegisterRequest(RegisterRequest request)
        {
            // Every field except DeviceId and Scope is copied from the request received in Init,
            // not from the MobileNumber property.
            request.FirstName = _registerRequest.FirstName;
            request.LastName = _registerRequest.LastName;
            request.MobileNumber = _registerRequest.MobileNumber;
            request.DeviceId = _deviceInfo.UniqueIdentifier;
            request.Scope = "all";
            request.CountryCode = _registerRequest.CountryCode;
        }
    }
}

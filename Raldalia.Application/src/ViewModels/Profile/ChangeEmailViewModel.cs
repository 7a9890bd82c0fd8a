/*
 * Lets the user submit a new email address and shows the outcome. Each change to NewEmailAddress
 * is checked against a loose pattern, and the result decides whether SubmitCommand may run.
 * Submitting sends an update-details request. On success the same command becomes a close action
 * and its button text changes. An address already in use gets its own message, and any other
 * failure shows a generic service error.
 */
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Api;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application.ViewModels.Profile
{
    public class ChangeEmailViewModel : ViewModelBase
    {
        private readonly IApi _api;
        private readonly IUserAccount _userAccount;

        private readonly Regex _validationRegex = new Regex(@"^.+@.+\..+$");
        private string _newEmailAddress;
        private string _errorMessage;
        private string _successMessage;
        private bool _isSuccessful;
        private bool _canSubmit;
        private MvxAsyncCommand _submitCommand;
        private string _submitButtonText = Core.Domain.Strings.Translation.changeemail_submitbutton;

        public ChangeEmailViewModel(IApi api, IUserAccount userAccount)
        {
            _api = api;
            _userAccount = userAccount;
            ViewTitle = Core.Domain.Strings.Translation.changeemail_viewtitle;
        }

        public MvxAsyncCommand SubmitCommand
        {
            // Created once, on first access, so that RaiseCanExecuteChanged reaches the same
            // instance the view is bound to.
            get { return _submitCommand ?? (_submitCommand = new MvxAsyncCommand(OnSubmit, CanSubmit)); }
        }

        public string NewEmailAddress
        {
            get { return _newEmailAddress; }
            set
            {
                SetProperty(ref _newEmailAddress, value);
                UpdateCanSubmit();
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        public string SuccessMessage
        {
            get { return _successMessage; }
            set { SetProperty(ref _successMessage, value); }
        }

        public string SubmitButtonText
        {
            get { return _submitButtonText; }
            set { SetProperty(ref _submitButtonText, value); }
        }

        public bool IsSuccessful
        {
            get { return _isSuccessful; }
            set { SetProperty(ref _isSuccessful, value); }
        }

        private bool CanSubmit()
        {
            return _canSubmit;
        }

        private void UpdateCanSubmit()
        {
            var canSubmit = _validationRegex.IsMatch(NewEmailAddress);

            // Raises CanExecuteChanged only when the result flips, so a keystroke that keeps the
            // same validity sends no extra notification.
            if (canSubmit != _canSubmit)
            {
                _canSubmit = canSubmit;
                SubmitCommand.RaiseCanExecuteChanged();
            }
        }

        private async Task OnSubmit()
        {
            // After a success the button reads as a close button, so a second press closes the
            // view instead of sending the request again.
            if (IsSuccessful)
            {
                Close(this);
            }
            else
            {
                RegistrationError error = null;
                // Clears both messages so the outcome of an earlier attempt does not stay on
                // screen during a retry.
                ErrorMessage = SuccessMessage = null;

                // SetupRequest fills the request; on failure the error callback stores the reason
                // in error for the branches below.
                if (await _api.MakeRequest<UpdateUserDetailsApiRequest, bool, RegistrationError>(SetupRequest, err => error = err))
                {
                    IsSuccessful = true;
                    // The held user details (which the profile shows) take the new address.
                    (await _userAccount.GetUserDetails(false))?.EmailAddress = NewEmailAddress;
                    SubmitButtonText = Core.Domain.Strings.Translation.changeemail_closebutton;
                    SuccessMessage = string.Format(Core.Domain.Strings.Translation.changeemail_successmessage, NewEmailAddress);
                }
                else if (error.ErrorReason == RegistrationError.Reason.EmailAddressAlreadyUsed)
                {
                    ErrorMessage = Core.Domain.Strings.Translation.changeemail_emailalreadyused;
                }
                else
                {
                    ErrorMessage = Core.Domain.Strings.Translation.general_playbackerror_serviceerror;
                }
            }
        }

        /// <summary>
        /// Copies the address at send time; the command can only run after that address has passed
        /// the pattern check.
        /// </summary>
        private void SetupRequest(UpdateUserDetailsApiRequest req)
        {
            req.Email = NewEmailAddress;
        }
    }
}

/*
 * Collects an email address and sends a password-reset request for it. The email setter keeps a
 * cached can-submit flag in step with the text, and that flag drives the submit command's enabled
 * state. Submitting shows a confirmation dialog that closes the screen when it is dismissed.
 */
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Infrastructure.Api;
using MvvmCross.Core.ViewModels;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.ViewModels.Account
{
    public class ForgottenPasswordViewModel : ViewModelBase
    {
        private readonly IApi _api;
        private string _emailAddress;
        /* Internal State */
        private bool _canSubmit;
        private MvxCommand _submitCommand;

        public ForgottenPasswordViewModel(IApi api)
        {
            this._api = api;
        }

        public MvxCommand SubmitCommand
        {
            get { return _submitCommand ?? (_submitCommand = new MvxCommand(DoForgottenPassword, CanSubmit)); }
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

        public override bool SupportsUpdatePrompt
        {
            get { return false; }
        }

        public override bool SupportsMiniPlayer
        {
            get { return false; }
        }

        public void Init()
        {
            ViewTitle = Translation.forgotpassword_title;
        }

        public bool CanSubmit()
        {
            return _canSubmit;
        }

        /// <summary>
        /// Raises CanExecuteChanged only when the flag flips. For example, typing 'a' into an empty
        /// field turns it from false to true and raises once, while typing on to 'ab' leaves it
        /// true and raises nothing.
        /// </summary>
        private void UpdateCanSubmit()
        {
            var canSubmit = !string.IsNullOrEmpty(EmailAddress);

            if (canSubmit != _canSubmit)
            {
                _canSubmit = canSubmit;
                SubmitCommand.RaiseCanExecuteChanged();
            }
        }

        private void DoForgottenPassword()
        {
            // If empty then show error
            if (string.IsNullOrEmpty(EmailAddress))
            {
                // The command is normally disabled for an empty address, but this check also
                // covers direct execution.
                Dialog.Show(Translation.forgotpassword_title, Translation.ftu_register_emailaddress_formaterror,
                    Translation.general_ok);
                return;
            }

            // The request body sets only Email, taken from the current property value.
            _api.MakeRequest<PasswordResetRequest, string>(req => { req.Email = EmailAddress; });

            Dialog.Show(Translation.forgotpassword_title, Translation.forgottenpassword_successmessage_body,
                Translation.general_ok, () => { Close(this); });
        }
    }

}

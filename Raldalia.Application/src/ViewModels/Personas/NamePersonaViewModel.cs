using System;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels.Personas
{
    /// <summary>
    /// Lets the listener rename a profile, then saves it and routes on by what the playback service
    /// supports.
    /// </summary>
    public class NamePersonaViewModel : ViewModelBase
    {
        private readonly IApi _api;
        private readonly IPlayabilityService _playabilityService;
        private string _name;
        private Persona _profile;
        private string _profileJson;
        private MvxAsyncCommand _updatePersonaCommand;
        private MvxAsyncCommand _renamePersonaCommand;
        public NamePersonaViewModel(IApi api, IPlayabilityService playabilityService)
        {
            this._api = api;
            this._playabilityService = playabilityService;
        }

        public MvxAsyncCommand UpdateProfileCommand => this._updatePersonaCommand ?? (this._updatePersonaCommand = new MvxAsyncCommand((Func<System.Threading.Tasks.Task>) (async () =>
        {
            this.IsBusy = true;
            // The profile is changed before the request, so a failed update still leaves the
            // edited names in memory.
            this._profile.FirstName = NameUtils.GetFirstNameFromName(this.Name);
            this._profile.LastName = NameUtils.GetLastNameFromName(this.Name);
            bool flag = await this._api.MakeRequest<Teltetec.Core.Domain.Account.Api.UpdateUserProfileApiRequest, bool>((Action<Teltetec.Core.Domain.Account.Api.UpdateUserProfileApiRequest>) (req => this.SetupRequest(req)), new CancellationTokenSource().Token);
            this.IsBusy = false;
            if (flag)
            {
                // CanPlay may return null; the null-conditional makes that case fall through to
                // the preset page.
                Teltetec.Core.Domain.Account.Model.ServiceAccount serviceAccount = this._playabilityService.CanPlay((DynamicContent) new MyMix())?.ServiceAccount;
                // Launcher or remote playback services go straight to the mix page; any other case
                // offers attaching the profile to a preset.
                if (serviceAccount != null && (serviceAccount.PlaybackUsesLauncher || serviceAccount.RemotePlaybackSupported))
                {
                    this.ShowViewModel<AllPlayMeViewModel>();
                    // This page is closed only on the mix page path; on the preset path it stays
                    // on the back stack.
                    this.Close((IMvxViewModel)this);
                }
                else
                    this.ShowViewModel<AddPersonaToPresetViewModel>((object) new
                    {
                        // The updated profile, including the new names, is what the preset page
                        // receives.
                        profileJson = JsonConvert.SerializeObject((object) this._profile)
                    });
            }
            else
                this.Dialog.Show((string) Translation.persona_update_error_title, (string) Translation.persona_update_error_body, (string) Translation.general_ok);
        })));

        public MvxAsyncCommand RenamePersonaCommand => this._renamePersonaCommand ?? (this._renamePersonaCommand = new MvxAsyncCommand((Func<System.Threading.Tasks.Task>) (async () =>
        {
            try
            {
                // Empty or null input keeps the current name; cancelling the dialog is swallowed
                // the same way.
                string result = await this.Dialog.GetInput((string) Translation.persona_name_dialog_title, (string) Translation.persona_name_dialog_body, (string) Translation.general_ok, (string) Translation.general_cancel);
                if (string.IsNullOrEmpty(result))
                    return;
                this.Name = result;
            }
            catch (OperationCanceledException)
            {
            }
        })));

        public string Name
        {
            get => this._name;
            set => this.SetProperty<string>(ref this._name, value, nameof (Name));
        }

        /// <summary>
        /// Requires valid profile JSON; a null result makes the name lookup below throw.
        /// </summary>
        public void Init(string profileJson)
        {
            this._profileJson = profileJson;
            this._profile = JsonConvert.DeserializeObject<Persona>(profileJson);
            this.Name = NameUtils.GetNameFromFirstLastNames(this._profile.FirstName, this._profile.LastName);
        }

        private void SetupRequest(Teltetec.Core.Domain.Account.Api.UpdateUserProfileApiRequest req)
        {
            // Sends the names already split into first and last by the update command, not Name
            // itself.
            req.ProfileId = this._profile.ProfileUserId;
            req.FirstName = this._profile.FirstName;
            req.LastName = this._profile.LastName;
        }
    }
}

/*
 * Lets the user rename a persona, saves the name and then picks the next screen. Init builds a
 * display Name from the JSON profile's first and last names, and RenamePersonaCommand replaces
 * Name from a text-input dialog. UpdateProfileCommand splits Name back into first and last names
 * on the profile and sends them through SetupRequest. On success it navigates according to what
 * the playability service reports for an empty mix.
 */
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
            _api = api;
            _playabilityService = playabilityService;
        }

        public MvxAsyncCommand UpdateProfileCommand => _updatePersonaCommand ?? (_updatePersonaCommand = new MvxAsyncCommand(async () =>
        {
            IsBusy = true;
            // The split names are written into _profile first because SetupRequest reads them from
            // there; they stay on _profile even if the update fails.
            _profile.FirstName = NameUtils.GetFirstNameFromName(Name);
            _profile.LastName = NameUtils.GetLastNameFromName(Name);
            bool flag = await _api.MakeRequest<UpdateUserProfileApiRequest, bool>(SetupRequest, new CancellationTokenSource().Token);
            IsBusy = false;
            if (flag)
            {
                // Because of the null-conditional, a null result from CanPlay leads to the preset
                // screen, the same as an account with neither flag set.
                ServiceAccount serviceAccount = _playabilityService.CanPlay(new MyMix())?.ServiceAccount;
                if (serviceAccount != null && (serviceAccount.PlaybackUsesLauncher || serviceAccount.RemotePlaybackSupported))
                {
                    ShowViewModel<AllPlayMeViewModel>();
                    // Only this branch closes the naming screen; the preset branch leaves it open.
                    Close(this);
                }
                else
                    ShowViewModel<AddPersonaToPresetViewModel>(new
                    {
                        profileJson = JsonConvert.SerializeObject(_profile)
                    });
            }
            else
                Dialog.Show(Translation.persona_update_error_title, Translation.persona_update_error_body, Translation.general_ok);
        }));

        public MvxAsyncCommand RenamePersonaCommand => _renamePersonaCommand ?? (_renamePersonaCommand = new MvxAsyncCommand(async () =>
        {
            // An OperationCanceledException from the dialog is swallowed, so Name keeps its
            // current value.
            try
            {
                string result = await Dialog.GetInput(Translation.persona_name_dialog_title, Translation.persona_name_dialog_body, Translation.general_ok, Translation.general_cancel);
                // Null or empty input leaves Name unchanged.
                if (string.IsNullOrEmpty(result))
                    return;
                Name = result;
            }
            catch (OperationCanceledException)
            {
            }
        }));

        public string Name
        {
            get => _name;
            // SetProperty stores the value and raises the change notification that bound views
            // rely on.
            set => SetProperty(ref _name, value);
        }

        public void Init(string profileJson)
        {
            _profileJson = profileJson;
            _profile = JsonConvert.DeserializeObject<Persona>(profileJson);
            Name = NameUtils.GetNameFromFirstLastNames(_profile.FirstName, _profile.LastName);
        }

        private void SetupRequest(UpdateUserProfileApiRequest req)
        {
            req.ProfileId = _profile.ProfileUserId;
            req.FirstName = _profile.FirstName;
            req.LastName = _profile.LastName;
        }
    }
}

/*
 * Creates a new persona on the server and moves on to artist selection. Init stores a default
 * name, and SetupRequest copies it into the create request's first name. The command sends that
 * request with IsBusy set around the call. A returned persona is serialized to JSON and passed on
 * with a creating-profile flag, while a null result shows an error dialog instead.
 */
using System.Threading;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.Personalisation;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels.Personas
{
    public class CreatePersonaViewModel : ViewModelBase
    {
        private readonly IApi _api;
        private string _defaultName;
        private MvxAsyncCommand _createProfileCommand;

        public CreatePersonaViewModel(IApi api)
        {
            _api = api;
        }

        public MvxAsyncCommand CreateProfileCommand => _createProfileCommand ?? (_createProfileCommand = new MvxAsyncCommand(async () =>
        {
            IsBusy = true;
            Persona persona = await _api.MakeRequest<CreateUserProfileApiRequest, Persona>(SetupRequest, new CancellationTokenSource().Token);
            IsBusy = false;
            // Navigation parameters go in an anonymous object, and MvvmCross matches its property
            // names to the target view model's Init parameters.
            if (persona != null)
                ShowViewModel<ArtistSelectionViewModel>(new
                {
                    profileJson = JsonConvert.SerializeObject(persona),
                    isCreatingProfile = true
                });
            else
                Dialog.Show(Translation.persona_create_error_title, Translation.persona_create_error_body, Translation.general_ok);
        }));

        public override bool SupportsMiniPlayer => false;

        public override bool SupportsUpdatePrompt => false;

        public void Init(string defaultName) => _defaultName = defaultName;

        private void SetupRequest(CreateUserProfileApiRequest req) => req.FirstName = _defaultName;
    }

}

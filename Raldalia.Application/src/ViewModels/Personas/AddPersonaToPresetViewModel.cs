/*
 * Shows the step after a persona is created. Init deserializes the persona from JSON, and
 * TitleText puts its full name into the translated title. Two lazily created commands go either to
 * presets scoped to that persona's user id or to the all play-me page. Init must run before
 * TitleText or the preset command, because both read the deserialized persona.
 */
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels.Personas
{
    public class AddPersonaToPresetViewModel : ViewModelBase
    {
        private string _profileJson;
        private Persona _persona;
        /// <summary>
        /// Backs SetPersonaAsPresetCommand; the command is built on first read and reused after
        /// that.
        /// </summary>
        private MvxCommand _navigateToPresetsCommand;
        private MvxCommand _navigateToPlayMePageCommand;

        public string TitleText => string.Format(Translation.persona_add_to_preset_title, _persona.FullName);

        public MvxCommand SetPersonaAsPresetCommand => _navigateToPresetsCommand ?? (_navigateToPresetsCommand = new MvxCommand(DoSetPersonaAsPresetCommand));

        public MvxCommand NavigateToPlayMePageCommand => _navigateToPlayMePageCommand ?? (_navigateToPlayMePageCommand = new MvxCommand(DoNavigateToPlayMePageCommand));

        public void Init(string profileJson)
        {
            _profileJson = profileJson;
            _persona = JsonConvert.DeserializeObject<Persona>(profileJson);
        }

        /// <summary>
        /// Opens presets for the mix content as part of creating the persona, scoped to this profile's user id.
        /// </summary>
        private void DoSetPersonaAsPresetCommand() =>
            ShowViewModel<PresetsViewModel>(PresetsViewModel.GetParameters(null, new MyMix(), userProfileId: _persona.ProfileUserId, asPartOfCreatingPersona: true));

        private void DoNavigateToPlayMePageCommand() => ShowViewModel<AllPlayMeViewModel>();
    }
}

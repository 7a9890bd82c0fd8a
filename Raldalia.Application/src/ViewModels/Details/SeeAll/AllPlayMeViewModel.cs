/*
 * Shows the PlayMe mixes for the account owner or for a chosen persona, next to the list of
 * personas, and lets the user switch persona, create or delete one, or open a mix or a profile. On
 * appearing it fetches the owner's mixes only while the mix list is empty. It then rebuilds the
 * persona list: the owner's entry first, then server personas minus excluded ones, then a create
 * placeholder. Selection lives in each Persona's IsSelected flag and in _selectedPersonaId, which
 * outlasts the clearing in OnDisappearing. Placeholder items inside the mix list are routed to
 * profile navigation or deletion instead of details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Api;
using Raldalia.Application.ViewModels.Personas;
using Raldalia.Application.ViewModels.Favourites;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Core.Domain.Strings;
using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels.Details.SeeAll
{
    public class AllPlayMeViewModel : ViewModelBase
    {
        /// <summary>
        /// Compared with Personas.Count, which includes the owner's entry; with five or fewer
        /// entries a create placeholder is appended, so the list can reach six items.
        /// </summary>
        private const int MaxNumberPersonas = 5;
        private readonly IApi _api;
        private readonly IUserAccount _account;
        private readonly IPersonaExclusionZone _personaExclusion;

        private MvxAsyncCommand<MyMix> _mixSelectedCommand;
        private MvxAsyncCommand<Persona> _personaSelectedCommand;
        private MvxAsyncCommand _deletePersonaCommand;
        /// <summary>
        /// Stays null until a persona is picked, and the owner's entry is marked selected only
        /// while it is null; it is used to restore the selection after the persona list is rebuilt.
        /// </summary>
        private string _selectedPersonaId;

        public MvxObservableCollection<MyMix> Mixes { get; set; } = new MvxObservableCollection<MyMix>();
        public MvxObservableCollection<Persona> Personas { get; set; } = new MvxObservableCollection<Persona>();

        public AllPlayMeViewModel(IApi api, IUserAccount account, IPersonaExclusionZone personaExclusion)
        {
            _api = api;
            _account = account;
            _personaExclusion = personaExclusion;
        }

        public MvxAsyncCommand<MyMix> MixSelectedCommand => _mixSelectedCommand ??
            (_mixSelectedCommand = new MvxAsyncCommand<MyMix>(OnMixSelected));

        public MvxAsyncCommand<Persona> PersonaSelectedCommand => _personaSelectedCommand ??
            (_personaSelectedCommand = new MvxAsyncCommand<Persona>(OnPersonaSelected));

        public MvxAsyncCommand DeletePersonaCommand => _deletePersonaCommand ??
            (_deletePersonaCommand = new MvxAsyncCommand(OnDeletePersona));

        public MvxCommand NavigateToProfileCommand => new MvxCommand(OnNavigateToProfile);

        public override bool SupportsMiniPlayer => true;

        /// <summary>
        /// False when nothing is selected or the selected entry has no ProfileUserId.
        /// </summary>
        public bool IsPersonaSelected => Personas?.FirstOrDefault(x => x.IsSelected)?.ProfileUserId != null;

        public void Init()
        {
            ViewTitle = Translation.home_heading_playme;
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // The busy indicator is shown only on the first load; later appearances rebuild the
            // personas without it.
            IsBusy = Mixes.Count == 0;

            if (Mixes.Count == 0)
            {
                await GetPlayMeCuts();
            }

            var user = await _account.GetUserDetails(true);
            AddUserProfileIfNeeded(user);
            await AddPersonas();
            IsBusy = false;
        }

        public override Task OnDisappearing()
        {
            // Personas are rebuilt on every OnAppearing, so they are cleared here to avoid
            // duplicates, while Mixes are kept so they are not fetched again.
            this.Personas.Clear();

            return base.OnDisappearing();
        }

        private async Task OnMixSelected(MyMix mix)
        {
            // The placeholders are items in Mixes, so they must be caught before a real mix is
            // serialized for the details screen.
            if (mix is DeletePersonaPlaceholder)
            {
                await OnDeletePersona();
                return;
            }

            if (mix is UpdateProfilePlaceholder)
            {
                OnNavigateToProfile();
                return;
            }

            // profileId is null when the owner's entry or nothing is selected.
            ShowViewModel<PlayMeDetailsViewModel>(new
            {
                mixJson = JsonConvert.SerializeObject(mix),
                profileId = Personas.FirstOrDefault(x => x.IsSelected)?.ProfileUserId
            });
        }

        private async Task OnPersonaSelected(Persona persona)
        {
            if (persona is CreateNewPersonaPlaceholder)
            {
                // Finds the first free name, e.g. when the base name and base name plus 2 are both
                // taken, the loop stops at base name plus 3.
                var defaultName = Translation.persona_default_name;
                int appendedCounter = 2;

                while (this.Personas.Any(x => x.FullName == defaultName))
                {
                    defaultName = $"{Translation.persona_default_name}{appendedCounter}";
                    appendedCounter++;
                }

                ShowViewModel<CreatePersonaViewModel>(new
                {
                    defaultName
                });
            }
            else
            {
                // Stored even when the same persona is tapped again; mixes are fetched again only
                // when the selection actually changes.
                _selectedPersonaId = persona.ProfileUserId;
                if (this.Personas.FirstOrDefault(x => x.IsSelected) != persona)
                {
                    foreach (var p in this.Personas)
                    {
                        p.IsSelected = false;
                    }

                    persona.IsSelected = true;
                    await GetPlayMeCuts(persona.ProfileUserId);
                }
            }
        }

        private async Task OnDeletePersona()
        {
            var selectedPersona = this.Personas.FirstOrDefault(x => x.IsSelected);

            if (
                await
                    Dialog.Confirm(
                        string.Format(Translation.persona_delete_confirm_title, selectedPersona.FullName),
                        Translation.persona_delete_confirm_body, Translation.general_yes, Translation.general_no))
            {
                var success =
                    await
                        _api.MakeRequest<DeleteUserProfileApiRequest, bool>(
                            req => { req.ProfileId = selectedPersona?.ProfileUserId; });
                if (success)
                {
                    this.Personas.Remove(selectedPersona);
                    // Falls back to the first entry, normally the owner's entry at index zero,
                    // which becomes selected and has its mixes fetched.
                    await OnPersonaSelected(Personas.First());
                    // Removing a persona can bring the count back within the limit, so the create
                    // placeholder may need to be added again.
                    AddPlaceholderIfNeeded();
                }
                else
                {
                    Dialog.Show(Translation.persona_delete_error_title, Translation.persona_delete_error_body,
                        Translation.general_ok);
                }
            }
        }

        private void OnNavigateToProfile()
        {
            var selectedPersona = this.Personas.FirstOrDefault(x => x.IsSelected);

            // The owner's entry, or no selection, opens favourites without a persona.
            if (string.IsNullOrEmpty(selectedPersona?.ProfileUserId))
            {
                ShowViewModel<FavouritesViewModel>();
                return;
            }

            ShowViewModel<FavouritesViewModel>(new
            {
                categoryJson =
                JsonConvert.SerializeObject(new Category(Category.CategoryType.Artists, Translation.general_artists)),
                personaJson = JsonConvert.SerializeObject(selectedPersona)
            });
        }

        private async Task GetPlayMeCuts(string personaId = null)
        {
            // Cleared before the request, so the list stays empty while the request runs.
            Mixes.Clear();

            // If the request yields null, the list ends up holding only the placeholders.
            var playmeCuts = await _api.MakeRequest<GetPlayMeCutsApiRequest, List<MyMix>, ApiErrorInfo>(req =>
            {
                SetupRequest(req, personaId);
            }, HandleApiErrorAndGoBack);

            // The profile placeholder is always the first mix.
            this.Mixes.Add(new UpdateProfilePlaceholder());

            if (playmeCuts != null)
            {
                this.Mixes.AddRange(playmeCuts);
            }

            // A delete placeholder is only offered for personas, never for the owner's own mixes.
            if (!string.IsNullOrEmpty(personaId)) { this.Mixes.Add(new DeletePersonaPlaceholder()); }
        }

        private void SetupRequest(GetPlayMeCutsApiRequest req, string personaId)
        {
            req.UserProfileId = personaId;
        }

        private void AddPlaceholderIfNeeded()
        {
            // The placeholder test keeps it out of the count, e.g. owner plus four personas is
            // five entries and gets a placeholder, while owner plus five does not.
            if (!Personas.Any(x => x is CreateNewPersonaPlaceholder) && Personas.Count <= MaxNumberPersonas)
            {
                Personas.Add(new CreateNewPersonaPlaceholder());
            }
        }

        private void AddUserProfileIfNeeded(UserInfo user)
        {
            //if the profile does ot yet exit, add it at index zero
            if ((user != null) && (!this.Personas.Any(x => x.UserId == user.UserId)))
            {
                // Falls back to the email address when no name can be built from the first and
                // last names.
                this.Personas.Insert(0, new Persona
                {
                    FirstName = NameUtils.GetNameFromFirstLastNames(user?.FirstName, user?.LastName) ?? user.EmailAddress,
                    ImageUri = user.ImageUri,
                    IsSelected = _selectedPersonaId == null,
                    UserId = user.UserId
                });
            }
        }

        private async Task AddPersonas()
        {
            var profiles = await _api.MakeRequest<GetUserProfilesApiRequest, List<Persona>>();
            if (profiles != null)
            {
                // The collection changes are run through the dispatcher on the main thread.
                Dispatcher.RequestMainThreadAction(() =>
                {
                    foreach (var p in profiles)
                    {
                        // Excluded personas are logged and left out of the list.
                        if (_personaExclusion.IsExcluded(p.ProfileUserId))
                        {
                            Logger.Debug($"Persona with id {p.ProfileUserId} is being filtered");
                        }
                        else
                        {
                            // Restores the selection made before the list was last cleared.
                            if (p.ProfileUserId == _selectedPersonaId)
                            {
                                p.IsSelected = true;
                            }

                            this.Personas.Add(p);
                        }
                    }

                    // Added after the loop, so the placeholder comes after all personas.
                    AddPlaceholderIfNeeded();
                });
            }
        }
    }
}

/*
 * A view model for browsing radio content level by level. Users can pick among several
 * radio-capable browse services, then drill into a service's nested groups until they reach
 * stations, which open a detail screen. Navigation state is a stack of groups plus the chosen
 * service id. Each action (select, back, to root) changes that state, queues FetchContent on a
 * background thread and raises change notifications for the header flags. FetchContent reads the
 * state to pick the level to show and hands flat rows to SetContent, which swaps them into
 * RadioContent on the main thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.SearchBrowse.Api;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels.Radio
{
    public class RadioViewModel :
        ViewModelBase
    {
        private readonly IBrowsableContentServices _browsableContent;
        private readonly IApi _api;
        private MvxCommand _backCommand;
        private MvxCommand<RadioContent> _itemSelectedCommand;
        private MvxCommand _searchCommand;
        private MvxCommand _toRadioRootCommand;
        /// <summary>
        /// Path of groups drilled into within the current service. The top is the group on screen,
        /// and an empty stack means the service root or the service list.
        /// </summary>
        private Stack<RadioStationGroup> _stack = new Stack<RadioStationGroup>();
        /// <summary>
        /// Null means no service is chosen yet. When more than one service exists, FetchContent
        /// shows the service picker in that case.
        /// </summary>
        private string _serviceId;
        /// <summary>
        /// Set only when a service is picked from the list. When the single service is chosen
        /// automatically, it keeps its default of false, so playlists open as radio details.
        /// </summary>
        private bool _canListTracks;
        /// <summary>
        /// Cached across visits to the service root. It is fetched again only when null or empty,
        /// and it is cleared when another service is picked.
        /// </summary>
        private Recommendations _recommendations;
        private List<BrowsableContentService> _browsableServices;

        public MvxObservableCollection<RadioContent> RadioContent { get; } = new MvxObservableCollection<RadioContent>();

        public RadioViewModel(
            IBrowsableContentServices browsableContent,
            IApi api
            )
        {
            _browsableContent = browsableContent;
            _api = api;

            ViewTitle = Translation.radio_viewtitle;
        }

        public override bool SupportsMiniPlayer => true;

        public MvxCommand ToRadioRootCommand => _toRadioRootCommand ?? (_toRadioRootCommand = new MvxCommand(() => ToRoot()));
        public MvxCommand GoBackCommand => _backCommand ?? (_backCommand = new MvxCommand(() => OnBack()));
        public MvxCommand<RadioContent> ItemSelectedCommand => _itemSelectedCommand ?? (_itemSelectedCommand = new MvxCommand<RadioContent>(x => OnItemSelectedCommand(x)));
        public MvxCommand SearchCommand => _searchCommand ?? (_searchCommand = new MvxCommand(OnSearch));


        public bool IsHome => IsAtTopLevel && HomeViewIsRadioHome;

        public bool IsShowHomeButton => false;

        public bool IsShowSearchingView => HomeViewIsRadioHome;

        /// <summary>
        /// Top level means no group is pushed and the user is not inside one service of a
        /// multi-service list. For example, with two services, _serviceId "a" and an empty stack,
        /// this returns false.
        /// </summary>
        public bool IsAtTopLevel
        {
            get
            {
                if (_stack.Count > 0)
                {
                    return false;
                }
                if (_browsableServices != null && _browsableServices.Count > 1 && _serviceId != null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The service list must be filled before FetchContent runs, because FetchContent and
        /// OnBack read its Count.
        /// </summary>
        public override async Task OnAppearing()
        {
            Timer.StopTimer(TimerKey.Startup, "startup");

            await base.OnAppearing();

            _browsableServices =
                _browsableContent.BrowsableServices.Where(x => x.IsRadioBrowse).ToList();

            await FetchContent();
        }

        /// <summary>
        /// Unwinds one level at a time: first a pushed group, then the chosen service when there is
        /// a list to return to. Only after both does it close the view. Every path returns true, so
        /// the back press is always treated as handled.
        /// </summary>
        public override bool OnBack()
        {
            if (_stack.Count > 0)
            {
                _stack.Pop();
                // The state is already changed before the fetch is queued, so the flags raised
                // below reflect the new level even while loading continues.
                BackgroundThreading.ToBackground(FetchContent);

                RaisePropertyChanged(() => IsHome);
                RaisePropertyChanged(() => IsShowHomeButton);
                RaisePropertyChanged(() => IsShowSearchingView);

                return true;
            }
            if (_browsableServices.Count > 1 && _serviceId != null)
            {
                _serviceId = null;
                BackgroundThreading.ToBackground(FetchContent);

                RaisePropertyChanged(() => IsHome);
                RaisePropertyChanged(() => IsShowHomeButton);
                RaisePropertyChanged(() => IsShowSearchingView);

                return true;
            }

            Close(this);
            return true;
        }

        /// <summary>
        /// Chooses one of three levels from the state: the service list, a service's root
        /// categories with recommendations, or a group's children.
        /// </summary>
        private async Task FetchContent()
        {
            // The old rows are cleared first, so the list is empty while the new request is in
            // flight.
            InvokeOnMainThread(() => RadioContent.Clear());

            IsBusy = true;

            var group = _stack.Count > 0 ? _stack.Peek() : null;
            ViewTitle = group?.Name ?? Translation.music_viewtitle;

            // Several services and none chosen: each service becomes a row, and selecting one
            // routes to OnRadioProviderSelectedCommand.
            if (_serviceId == null && _browsableServices.Count > 1)
            {
                SetContent(
                    Translation.browse_services_header,
                    _browsableServices.Select(s => new RadioContent(s))
                    );
            }
            else if (group == null && (_serviceId != null || (_browsableServices != null && _browsableServices.Count == 1)))
            {
                // With exactly one service, it is selected automatically here, so the picker never
                // appears.
                _serviceId = _serviceId ?? _browsableServices[0].ServiceId;
                ViewTitle = group?.Name ?? _browsableServices.SingleOrDefault(x => x.ServiceId == _serviceId).ServiceName;

                var content = await _browsableContent.GetGroups(_serviceId, null);

                // Recommendations are requested after the groups. A cached non-empty result is
                // reused when returning to the root.
                if (_recommendations == null || _recommendations.Content == null || _recommendations.Content.Count == 0)
                {
                    _recommendations =
                        await
                            _api.MakeRequest<GetRecommendationsApiRequest, Recommendations>(SetupRecommendationsRequest);
                }

                if (content == null)
                {
                    HandleApiErrorAndGoBack(_browsableContent.LastBrowseApiError);
                    return;
                }

                // At most two recommended stations are shown above the explore categories, with a
                // separator row between the sections.
                if (_recommendations?.RadioStations?.Any() ?? false)
                {
                    SetContent(
                        Translation.radio_recommended,
                        _recommendations.RadioStations.Take(2).Select(r => new RadioContent(Raldalia.Application.ViewModels.Radio.RadioContent.ContentType.RecommendedRadio, r)),
                        Translation.radio_explore,
                        content.Select(g => new RadioContent(Raldalia.Application.ViewModels.Radio.RadioContent.ContentType.Categories, g))
                        );
                }
                else
                {
                    SetContent(
                        Translation.radio_explore, 
                        content.Select(g => new RadioContent(Raldalia.Application.ViewModels.Radio.RadioContent.ContentType.Categories, g))
                        );
                }
            }
            else if (group != null)
            {
                _serviceId = _serviceId ?? _browsableServices[0].ServiceId;

                // Passes the top group's id to get its children. The root request above passes
                // null instead.
                var content = await _browsableContent.GetGroups(_serviceId, group?.Id);

                if (content == null)
                {
                    HandleApiErrorAndGoBack(_browsableContent.LastBrowseApiError);
                    return;
                }

                // A single station among the children makes every row render as a station, with no
                // header row.
                if (content.Any(g => g.IsStation))
                {
                    SetContent(
                        null, content.Select(g => new RadioContent(Raldalia.Application.ViewModels.Radio.RadioContent.ContentType.Stations, g))
                        );
                }
                else
                {
                    SetContent(
                        group.Name,
                        content.Select(g => new RadioContent(Raldalia.Application.ViewModels.Radio.RadioContent.ContentType.Categories, g))
                        );
                }
            }

            RaisePropertyChanged(() => IsHome);
            RaisePropertyChanged(() => IsShowHomeButton);
            RaisePropertyChanged(() => IsShowSearchingView);

            IsBusy = false;
        }

        /// <summary>
        /// Callback that MakeRequest uses to fill in the request. It reads _serviceId, which
        /// FetchContent has already set.
        /// </summary>
        private void SetupRecommendationsRequest(GetRecommendationsApiRequest request)
        {
            request.ItemType = ItemResultType.Stations;
            request.ServiceId = _serviceId;
        }

        /// <summary>
        /// Materialises the rows and prepends a header row built from the title. A null title adds
        /// no header.
        /// </summary>
        private void SetContent(string title, IEnumerable<RadioContent> content)
        {
            var list = content.ToList();
            if (title != null)
            {
                list.Insert(0, new RadioContent(title));
            }

            // The collection is bound to the UI, so it is replaced on the main thread even when
            // called from the background fetch.
            InvokeOnMainThread(() => RadioContent.ReplaceWith(list));
        }
        /// <summary>
        /// Produces: an optional firstTitle header, firstContent, a separator row, an optional
        /// secondTitle header, secondContent. The separator is always present, even when
        /// firstContent is empty.
        /// </summary>
        private void SetContent(string firstTitle, IEnumerable<RadioContent> firstContent, string secondTitle, IEnumerable<RadioContent> secondContent)
        {
            var list = firstContent.ToList();
            if (firstTitle != null)
            {
                list.Insert(0, new RadioContent(firstTitle));
            }
            list.Add(new RadioContent(Raldalia.Application.ViewModels.Radio.RadioContent.ContentType.Separator, null));
            if (secondTitle != null)
            {
                list.Add(new RadioContent(secondTitle));
            }
            list.AddRange(secondContent);

            InvokeOnMainThread(() => RadioContent.ReplaceWith(list));
        }

        /// <summary>
        /// Header and separator rows carry neither a station nor a service, so selecting them does
        /// nothing.
        /// </summary>
        private void OnItemSelectedCommand(RadioContent item)
        {
            if (item.RadioStation != null)
            {
                OnRadioGroupSelectedCommand(item.RadioStation);
            }
            else if (item.Service != null)
            {
                OnRadioProviderSelectedCommand(item.Service);
            }
        }

        /// <summary>
        /// A station opens a detail screen with the group serialised to JSON as its navigation
        /// parameter. A group with type "playlist" opens playlist details only when the service can
        /// list tracks. Any other group is pushed and its children are fetched.
        /// </summary>
        private void OnRadioGroupSelectedCommand(RadioStationGroup radioGroup)
        {
            if (radioGroup.IsStation)
            {
                if (radioGroup.Type == "playlist" && _canListTracks)
                {
                    ShowViewModel<PlaylistDetailsViewModel>(
                        new
                        {
                            playlistJson = JsonConvert.SerializeObject(radioGroup)
                        }
                        );
                }
                else
                {
                    ShowViewModel<RadioDetailsViewModel>(
                        new
                        {
                            radioJson = JsonConvert.SerializeObject(radioGroup)
                        }
                        );
                }
            }
            else
            {
                _stack.Push(radioGroup);
                BackgroundThreading.ToBackground(FetchContent);

                RaisePropertyChanged(() => IsHome);
                RaisePropertyChanged(() => IsShowHomeButton);
                RaisePropertyChanged(() => IsShowSearchingView);
            }
        }

        /// <summary>
        /// Switching service drops the cached recommendations, so the next root fetch asks for this
        /// service's stations.
        /// </summary>
        private void OnRadioProviderSelectedCommand(BrowsableContentService service)
        {
            _serviceId = service.ServiceId;
            _canListTracks = service.CanListTracks;
            _recommendations = null;

            BackgroundThreading.ToBackground(FetchContent);

            RaisePropertyChanged(() => IsHome);
            RaisePropertyChanged(() => IsShowHomeButton);
            RaisePropertyChanged(() => IsShowSearchingView);
        }

        /// <summary>
        /// Opens search results with the filter preset to radio items.
        /// </summary>
        private void OnSearch()
        {
            ShowViewModel<SearchResultsViewModel>(
                new
                {
                    initialFilter = ItemResultType.Radio
                }
                );
        }

        /// <summary>
        /// Empties the group stack. When home is the radio home, it also forgets the chosen
        /// service, which returns to the service list if there are several.
        /// </summary>
        private void ToRoot()
        {
            while (_stack.Count > 0)
            {
                _stack.Pop();
            }
            if (HomeViewIsRadioHome)
            {
                _serviceId = null;
            }
            BackgroundThreading.ToBackground(FetchContent);

            RaisePropertyChanged(() => IsHome);
            RaisePropertyChanged(() => IsShowHomeButton);
            RaisePropertyChanged(() => IsShowSearchingView);
        }
    }
}

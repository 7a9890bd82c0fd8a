/*
 * Shared base for the speaker pickers: subclasses fill Devices, and this class plays the selected
 * content on the tapped device. Init rebuilds the selection from JSON carrying type names, with
 * ContentTypeBinder limiting which types may be created. A tap runs PlayOn, which picks the Play
 * overload by the selection's runtime type and passes the outcome through HandlePlayabilityResult,
 * where the two device-choice outcomes become Unknown, before closing.
 */
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Api;

namespace Raldalia.Application.ViewModels.ChooseSpeaker
{
    public abstract class ChooseSpeakerBaseViewModel : ViewModelBase
    {
        private MvxCommand<AudioDeviceBase> _deviceSelectedCommand;

        /// <summary>
        /// Init stores -1 when no index is given; for playlists and tracks PlayOn passes null as
        /// the start index when the value is negative or missing.
        /// </summary>
        private int? _startIndex;

        private string _userProfileId;

        protected readonly IAudioDeviceManager _deviceManager;

        protected readonly IPlayabilityService _playability;

        protected readonly IApi _api;

        /// <summary>
        /// Its runtime type, fixed in Init, decides which Play overload PlayOn calls.
        /// </summary>
        protected object _objectSelected;

        protected string _service;

        public MvxObservableCollection<AudioDeviceBase> Devices { get; set; } = new MvxObservableCollection<AudioDeviceBase>();

        protected ChooseSpeakerBaseViewModel(IAudioDeviceManager deviceManager, IPlayabilityService playability, IApi api)
        {
            _deviceManager = deviceManager;
            _playability = playability;
            _api = api;
        }

        public MvxCommand<AudioDeviceBase> DeviceSelectedCommand => _deviceSelectedCommand ?? (_deviceSelectedCommand = new MvxCommand<AudioDeviceBase>(OnDeviceSelectedCommand));

        public override bool SupportsMiniPlayer => false;
        public override bool SupportsUpdatePrompt => false;

        protected IAudioDeviceManager DeviceManager => _deviceManager;

        public void Init(string objectJson, int startIndex = -1, string userProfile = null, string service = null)
        {
            // TypeNameHandling.All makes the $type names in the JSON decide the concrete type
            // created; the binder throws JsonSerializationException for any type it rejects, and
            // that exception leaves Init.
            _objectSelected = JsonConvert.DeserializeObject<object>(objectJson, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, Binder = new ContentTypeBinder() });
            _startIndex = startIndex;
            _userProfileId = userProfile;
            _service = service;
        }

        protected override bool HandlePlayabilityResult(PlayabilityResult playabilityResult, Action closeAction = null)
        {
            // The recursive call runs once: Unknown is neither of these outcomes, so it reaches
            // the base handler.
            if (playabilityResult.Outcome == PlayabilityResult.ResultOutcome.MultipleAudioDevices
            || playabilityResult.Outcome == PlayabilityResult.ResultOutcome.NoAudioDevices)
            {
                return HandlePlayabilityResult(new PlayabilityResult(PlayabilityResult.ResultOutcome.Unknown, null, null));
            }

            return base.HandlePlayabilityResult(playabilityResult, closeAction);
        }

        private void OnDeviceSelectedCommand(AudioDeviceBase device)
        {
            // Taps while a play request is pending are dropped; PlayOn sets IsBusy.
            if (IsBusy) return;

            Logger.Debug($"{device?.DisplayName} chosen");
            PlayOn(device).AndLogExceptions();
        }

        private async Task PlayOn(AudioDeviceBase device)
        {
            IsBusy = true;

            PlayabilityResult result = null;
            try
            {
            if (_objectSelected is DynamicContent dynamicSelected)
            {
                result = await _playability.Play(dynamicSelected, device, null, _userProfileId, false, false);
            }
            else if (_objectSelected is RadioStationGroup radioSelected)
            {
                result = await _playability.Play(radioSelected, device, false);
            }
            else if (_objectSelected is Playlist playlistSelected)
            {
                // Example: a _startIndex of 3 passes 3, -1 passes null, and an unset null compares
                // false and also passes null.
                result = await _playability.Play(playlistSelected, device, _startIndex >= 0 ? _startIndex : null, false);
            }
            else if (_objectSelected is Track trackSelected)
            {
                result = await _playability.Play(trackSelected, device, _startIndex >= 0 ? _startIndex : null, false);
            }

            }
            finally
            {
                IsBusy = false;
            }

            // A null result means the selection matched none of the four types, and the popup
            // closes at once; otherwise it closes when the handler returns true, and the handler
            // also gets the close action.
            if (result == null
            || HandlePlayabilityResult(result, () => {
                Close(this);
            }))
            {
                Close(this);
            }
        }

        private sealed class ContentTypeBinder : DefaultSerializationBinder
        {
            /// <summary>
            /// Types from these assemblies, plus primitives, strings, arrays and allowed generics,
            /// are the only ones that may be rebuilt.
            /// </summary>
            private static readonly Assembly[] ContentAssemblies =
            {
                typeof(DynamicContent).GetTypeInfo().Assembly,
                typeof(RadioStationGroup).GetTypeInfo().Assembly,
                typeof(Playlist).GetTypeInfo().Assembly,
                typeof(Track).GetTypeInfo().Assembly,
                typeof(ChooseSpeakerBaseViewModel).GetTypeInfo().Assembly
            };

            /// <summary>
            /// The base resolves the name first; a resolved type outside the allowed set is never
            /// returned.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsContentType(type))
                {
                    throw new JsonSerializationException($"Type '{typeName}' is not supported as selected content.");
                }
                return type;
            }

            /// <summary>
            /// Example: List&lt;Track&gt; passes because List&lt;&gt; is in
            /// System.Collections.Generic and Track is in a content assembly; string[] passes
            /// through its element type; a non-generic type from another assembly fails. Every
            /// generic argument must pass too.
            /// </summary>
            private static bool IsContentType(Type type)
            {
                if (type.IsArray)
                {
                    return IsContentType(type.GetElementType());
                }
                var info = type.GetTypeInfo();
                if (info.IsPrimitive || type == typeof(string))
                {
                    return true;
                }
                if (info.IsGenericType)
                {
                    var definition = type.GetGenericTypeDefinition();
                    return (definition.Namespace == typeof(List<>).Namespace || ContentAssemblies.Contains(definition.GetTypeInfo().Assembly))
                        && type.GenericTypeArguments.All(IsContentType);
                }
                return ContentAssemblies.Contains(info.Assembly);
            }
        }
    }
}

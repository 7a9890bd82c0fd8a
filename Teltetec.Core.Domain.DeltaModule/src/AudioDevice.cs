using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Strings;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
	/// <summary>
	/// AudioDevice contains the information about an audio device's state.
	/// This information is parsed from multicast messages from the audio device 
	/// and can be requested at any time from the device's web server
	/// </summary>
	public class AudioDevice : AudioDeviceBase, IEquatable<AudioDevice>
	{
		#region Fields

		// Backing fields are always initialised to their default value - 
		// there is no need to re-initialise them on App (or ViewModel) construction, even for 
		// Singletons since there will be no state to reset

		private ChannelState _channelState;
		private ChargingState _chargingState;
		private WifiSignalState _wifiState;
		private PlayingState _playingState;
		private AudioSourceInfo _audioSourceInfo;
		private Track _playingTrackData;
		private EQSetting[] _availableEQSettings;
		private RoomSetting[] _availableRoomSettings;
		private EQSetting _eq;
		private RoomSetting _roomSetting;
		private ColourSetting _colourSetting;
		private string _serialNumber;
		private string _currentEqId;
		private string _currentRoomId;
		private string _softwareVersion;
		private AudioDeviceModel _moduleName;
		private bool _privateMode;
		private int _volume;
		private int _power;
		private double _lastHeartbeat;
		private bool _firmwareAutoUpdate;
		/// <summary>
		/// Starts at 1, a value no received Wi-Fi info is expected to report, so an unset reading
		/// can be told apart until WiFiInfo is assigned.
		/// </summary>
		private int _rssi = 1; // Initialise to some invalid value
		private string _brightness;
		private bool _autoPowerOff;
		/// <summary>
		/// Bass, treble and balance start at -1 so a device whose tone settings have not been read
		/// yet can be told apart from one reporting zero.
		/// </summary>
		private int _bass = -1; 
		private int _treble = -1; 
		private int _balance = -1;
		private List<RaldaliaAudioSourceInfo> _raldaliaSourceInfo;
		private RaldaliaAudioSource _source = RaldaliaAudioSource.Unknown;
		private string _packageNumber;
		private bool _adaptiveLoudndess;
		private bool _adaptivePosition;
		private string _ssid;

		#endregion

		public AudioDevice() { }

		/// <summary>
		/// ParseName runs before Name is set and fills DisplayName and SerialNumber from the text
		/// after the last underscore.
		/// </summary>
		public AudioDevice(string name, string id, string ip, int port)
		{
			ParseName(name);
			Name = name;
			Id = id;
			Ip = ip;
			Port = port;
		}

		#region Properties

		/// <summary>
		/// The party's current channel state (Left, Right or Stereo)
		/// </summary>
		public ChannelState ChannelState
		{
			get { return _channelState; }
			// ChannelStateText is derived from ChannelState, so its change is raised here or bound
			// views would keep the old translated text.
			set { SetProperty(ref _channelState, value); RaisePropertyChanged(() => ChannelStateText); }
		}

		public string Creator { get; set; }

		/// <summary>
		/// The firmware version
		/// </summary>
		public string FwVersion { get; set; }

		/// <summary>
		/// The party's group state (Free, Solo or MemberOfZone)
		/// </summary>
		public GroupState GroupState { get; set; }

		/// <summary>
		/// The party's unique device id
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// The party's IP address
		/// </summary>
		public string Ip { get; set; }

		/// <summary>
		/// The party's notification type
		/// </summary>
		public string Nts { get; set; }

		/// <summary>
		/// The support party's playing state
		/// </summary>
		public PlayingState PlayingState
		{
			get { return _playingState; }
			set { SetProperty(ref _playingState, value); }
		}

		/// <summary>
		/// The party's IP port
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// If the party is on or off.
		/// </summary>
		public int Power
		{
			get { return _power; }
			set { SetProperty(ref _power, value); }
		}

		/// <summary>
		/// The party's serial number - *unique*
		/// </summary>
		public string SerialNumber
		{
			get { return _serialNumber; }
			// The model id is read from the serial number, so model name and image are recomputed
			// whenever it changes.
			set { SetProperty(ref _serialNumber, value); UpdateModelInfo(); }
		}

		/// <summary>
		/// The ID of the other paired member in a stereo pair
		/// </summary>
		public string StereoPairId { get; set; }

		/// <summary>
		/// The party's vendor
		/// </summary>
		public string Vendor { get; set; }

		/// <summary>
		/// The party's current volume
		/// </summary>
		public int Volume
		{
			get { return _volume; }
			set { SetProperty(ref _volume, value); }
		}

		/// <summary>
		/// The zone that the party is a part of - i.e. CreatorName_DeviceType_ID
		/// </summary>
		public string Zone { get; set; }

		public string ZoneDisplayName
		{
			get
			{
				if (GroupState == GroupState.Free) return null;
				// Takes the text before the first underscore, e.g. "Kitchen_Speaker_3" gives
				// "Kitchen"; a Zone with no underscore is returned whole.
				return Zone?.Split(new[] { '_' })[0];
			}
		}

		#endregion

		/// <summary>
		/// Setting the list re-applies the last EQ id given to SetCurrentEQ, so an id that arrived
		/// before the list still gets resolved.
		/// </summary>
		public EQSetting[] AvailableEQSettings
		{
			get { return _availableEQSettings; }
			set
			{
				_availableEQSettings = value;

				// Check the current EQ setting
				SetCurrentEQ(_currentEqId);
			}
		}

		public EQSetting EQ
		{
			get { return _eq; }
			set { SetProperty(ref _eq, value); }
		}

		/// <summary>
		/// Setting the list re-applies the last room id given to SetCurrentRoom, so an id that
		/// arrived before the list still gets resolved.
		/// </summary>
		public RoomSetting[] AvailableRoomSettings
		{
			get { return _availableRoomSettings; }
			set
			{
				_availableRoomSettings = value;

				// Check the current room setting
				SetCurrentRoom(_currentRoomId);
			}
		}

		public RoomSetting RoomSetting
		{
			get { return _roomSetting; }
			set { SetProperty(ref _roomSetting, value); }
		}

		/// <summary>
		/// Colour setting plus description property for display.
		/// </summary>
		public ColourSetting ColourSetting
		{
			get { return _colourSetting; }
			set { SetProperty(ref _colourSetting, value); }
		}

		public ChargingState ChargingState
		{
			get { return _chargingState; }
			set { SetProperty(ref _chargingState, value); }
		}

		public AudioDeviceModel ModuleName
		{
			get { return _moduleName; }
			set { SetProperty(ref _moduleName, value); UpdateModelInfo(); }
		}

		/// <summary>
		/// The unix time stamp of the last heartbeat received 
		/// </summary>
		public double LastHeartbeat
		{
			get { return _lastHeartbeat; }
			set { SetProperty(ref _lastHeartbeat, value); }
		}

		/// <summary>
		/// Write-only: state and RSSI arrive together; change notifications go out under the names
		/// "WiFi" and "WiFiInfo". A null value throws.
		/// </summary>
		public WiFiInfo WiFiInfo
		{
			set
			{
				SetProperty(ref _wifiState, value.State, "WiFi");
				SetProperty(ref _rssi, value.Rssi, "WiFiInfo");
			}
		}

		public WifiSignalState WiFi
		{
			get { return _wifiState; }
		}

		/// <summary>
		/// The name of this device's access point (if applicable)
		/// </summary>
		public string SSID
		{
			get { return _ssid; }
			set { SetProperty(ref _ssid, value); }
		}

		public int Rssi
		{
			get { return _rssi; }
		}

		/// <summary>
		/// If true, this device will not be sent multicast messages and will not be found automatically.
		/// Useful for commercial installations.
		/// </summary>
		public bool PrivateMode
		{
			get { return _privateMode; }
			set { SetProperty(ref _privateMode, value); }
		}

		public bool FirmwareAutoUpdate
		{
			get { return _firmwareAutoUpdate; }
			set { SetProperty(ref _firmwareAutoUpdate, value); }
		}

		public string SoftwareVersion
		{
			get { return _softwareVersion; }
			set { SetProperty(ref _softwareVersion, value); }
		}

		public bool Registered { get; set; }

		public AudioSourceInfo AudioSourceInfo
		{
			get { return _audioSourceInfo; }
			set { SetProperty(ref _audioSourceInfo, value); }
		}

		public Track PlayingTrackData
		{
			get { return _playingTrackData; }
			set { SetProperty(ref _playingTrackData, value); }
		}

		public string ChannelStateText
		{
			get
			{
				switch (ChannelState)
				{
					case ChannelState.Left:
						return CoreTranslation.Get("audio_config_channelleft");
					case ChannelState.Right:
						return CoreTranslation.Get("audio_config_channelright");
					case ChannelState.Stereo:
						return CoreTranslation.Get("audio_config_channelstereo");
					default:
						return "-";
				}
			}
		}

		public List<string> Capabilities { get; set; }

		public RaldaliaAudioSource Source
		{
			get { return _source; }
			set { SetProperty(ref _source, value); UpdateSourceInfo(value); }
		}

		public List<RaldaliaAudioSourceInfo> RaldaliaSourceInfo
		{
			get { return _raldaliaSourceInfo; }
			// Re-marks the active source, because the new list's entries carry their own Active
			// flags that may not match Source.
			set { SetProperty(ref _raldaliaSourceInfo, value); UpdateSourceInfo(Source); }
		}

		/// <summary>
		/// The device package number (Used to identify possible firmware update paths)
		/// </summary>
		public string PackageNumber
		{
			get { return _packageNumber; }
			set { SetProperty(ref _packageNumber, value); }
		}

		public int Treble
		{
			get { return _treble; }
			set { SetProperty(ref _treble, value); }
		}

		public int Bass
		{
			get { return _bass; }
			set { SetProperty(ref _bass, value); }
		}

		public int Balance
		{
			get { return _balance; }
			set { SetProperty(ref _balance, value); }
		}

		public bool AutoPowerOff
		{
			get { return _autoPowerOff; }
			set { SetProperty(ref _autoPowerOff, value); }
		}

		public string Brightness
		{
			get { return _brightness; }
			set { SetProperty(ref _brightness, value); }
		}

		public bool AdaptivePosition
		{
			get { return _adaptivePosition; }
			set { SetProperty(ref _adaptivePosition, value); }
		}

		public bool AdaptiveLoudness
		{
			get { return _adaptiveLoudndess; }
			set { SetProperty(ref _adaptiveLoudndess, value); }
		}

		#region Methods

		/// <summary>
		/// Identity is the Id only; a null other gives false unless this Id is also null.
		/// </summary>
		public bool Equals(AudioDevice other) => Id == other?.Id;

		/// <summary>
		/// Null or empty ids are ignored and keep the previous one. The id is stored even when no
		/// matching setting is found, so a later AvailableEQSettings assignment can resolve it.
		/// Matching ignores case.
		/// </summary>
		public void SetCurrentEQ(string id)
		{
			if (string.IsNullOrEmpty(id))
				return;

			_currentEqId = id;
			if (AvailableEQSettings != null)
			{
				EQSetting eq = AvailableEQSettings.FirstOrDefault(x => x.ID.Equals(id, StringComparison.OrdinalIgnoreCase));
				if (eq != null)
					EQ = eq;
				else
					Logger.Warning($"SetCurrentEQ: available EQ settings does not contain specified setting {id}");
			}
			else
			{
				Logger.Warning("SetCurrentEQ: No available EQ settings");
			}
		}

		/// <summary>
		/// Same rules as SetCurrentEQ: the id is kept for a later AvailableRoomSettings assignment,
		/// and matching ignores case.
		/// </summary>
		public void SetCurrentRoom(string id)
		{
			if (string.IsNullOrEmpty(id))
				return;

			_currentRoomId = id;
			if (AvailableRoomSettings != null)
			{
				RoomSetting roomSetting = AvailableRoomSettings.FirstOrDefault(r => r.ID.Equals(id, StringComparison.OrdinalIgnoreCase));
				if (roomSetting != null)
					RoomSetting = roomSetting;
				else
					Logger.Warning($"SetCurrentRoom: available room settings does not contain specified setting {id}");
			}
			else
				Logger.Warning("SetCurrentRoom: No available room settings");
		}

		/// <summary>
		/// Parses an announcement made of "key: value" lines. Keys are lower-cased and trimmed. Any
		/// exception, including a duplicate key or a missing deviceid, ipaddr or port once
		/// devicename is present, is logged and gives null.
		/// </summary>
		internal static AudioDevice Parse(string data)
		{
			var device = new AudioDevice();
			var map = new Dictionary<string, string>();

			try
			{
				string[] keyValuStrings = data.Split(new[] { '\n' });
				foreach (string s in keyValuStrings)
				{
					// Skips lines with no colon or with one in first place, since they would give
					// an empty key.
					if (s.IndexOf(':') <= 0)
						continue;
					string key = s.Substring(0, s.IndexOf(':'));
					// Only the first colon splits, so values such as times or MAC-style ids keep
					// their own colons.
					string val = s.Substring(s.IndexOf(':') + 1);
					if (key != null && val != null)
						map.Add(key.ToLowerInvariant().Trim(), (val.Trim()));
				}

				string name = TryGetValue(map, "devicename");
				if (!string.IsNullOrEmpty(name))
				{
					device.ParseName(name);
					device.Name = name;
					device.ParseId(map["deviceid"]);
					device.Ip = map["ipaddr"];
					device.Port = int.Parse(map["port"]);
					device.Zone = TryGetValue(map, "zoneid");
					map.TryGetValue("devicestate", out string state);
					if (!string.IsNullOrEmpty(state))
					{
						string[] states = state.Split(new[] { ',' });
						if (states.Length == 3)
						{
							// Each state is the enum value of the first character of its
							// comma-separated part, so the enums must use those character codes.
							// An empty part throws and the whole parse gives null.
							device.GroupState = (GroupState)states[0][0];
							device.ChannelState = (ChannelState)states[1][0];
							device.PlayingState = (PlayingState)states[2][0];
						}
					}
					device.Nts = TryGetValue(map, "nts");
					device.Vendor = TryGetValue(map, "vendor");
					device.Creator = TryGetValue(map, "creator");
					string colour = TryGetValue(map, "colorcode");
					if (!string.IsNullOrEmpty(colour))
					{
						device.ColourSetting = new ColourSetting { ID = colour };
					}
					device.FwVersion = TryGetValue(map, "fwversion");
					device.StereoPairId = TryGetValue(map, "stereopairid");
					device.UpdateModelInfo();
				}

				// An announcement from this address is returned without the name, id and ip checks
				// below.
				if (device.Ip == (System.Environment.GetEnvironmentVariable("RALDALIA_SETUP_ADDRESS") ?? "192.168.6.1"))
					return device;

				// && binds tighter than ||: a missing Name or Id always rejects the device, but a
				// missing Ip rejects it only when the message is not a byebye.
				if (string.IsNullOrEmpty(device.Name) || string.IsNullOrEmpty(device.Id) || string.IsNullOrEmpty(device.Ip) && device.Nts != "ssdp-byebye")
				{
					return null;
				}

				return device;
			}
			catch (Exception e)
			{
				Logger.Error($"Error parsing audiodevice: {e}");
			}
			return null;
		}

		/// <summary>
		/// Returns null when the key is absent, rather than throwing as the indexer does.
		/// </summary>
		internal static string TryGetValue(Dictionary<string, string> dictionary, string name)
		{
			dictionary.TryGetValue(name, out var result);
			return result;
		}

		/// <summary>
		/// Normalises the id to upper-case hex pairs joined by colons, e.g. "a1b2c3" gives
		/// "A1:B2:C3". With no hex pair in the input, the raw id is kept.
		/// </summary>
		private void ParseId(string id)
		{
			var matchCollection = System.Text.RegularExpressions.Regex.Matches(id, "[\\da-f]{2}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			var sb = new System.Text.StringBuilder();
			foreach (var match in matchCollection)
			{
				sb.Append($"{match.ToString().ToUpperInvariant()}:");
			}
			Id = sb.Length > 0 ? sb.Remove(sb.Length - 1, 1).ToString() : id;
		}

		private void ParseName(string name)
		{
			// Splits at the last underscore, e.g. "Lounge_0903123" gives DisplayName "Lounge" and
			// SerialNumber "0903123"; a name with no underscore changes nothing.
			int? index = name?.LastIndexOf('_');
			if (index != null && index >= 0)
			{
				DisplayName = name.Substring(0, index.Value);
				SerialNumber = name.Substring(index.Value + 1);
			}
		}

		/// <summary>
		/// Vendor is parsed after the serial number, so Parse calls this again at the end; the
		/// earlier call from the SerialNumber setter sees no vendor yet.
		/// </summary>
		private void UpdateModelInfo()
		{
			// Update module name and image
			if (Vendor == "RALDALIA")
			{
				// Determine the model name from the model ID that's part of the serial number
				string modelId = SerialNumber?.Substring(0, 4);
				switch (modelId)
				{
					case "0901":
						DisplayImage = AudioDeviceImage.RaldaliaMusic1;
						// The backing field is written directly and the change is raised once
						// below, so the ModuleName setter does not call this method again.
						_moduleName = new AudioDeviceModel { ModelId = "0901", DisplayName = "Music 1" };
						break;
					case "0903":
						DisplayImage = AudioDeviceImage.RaldaliaMusic3;
						_moduleName = new AudioDeviceModel { ModelId = "0903", DisplayName = "Music 3" };
						break;
					case "0905":
						DisplayImage = AudioDeviceImage.RaldaliaMusic5;
						_moduleName = new AudioDeviceModel { ModelId = "0905", DisplayName = "Music 5" };
						break;
					case "0907":
						DisplayImage = AudioDeviceImage.RaldaliaMusic7;
						_moduleName = new AudioDeviceModel { ModelId = "0907", DisplayName = "Music 7" };
						break;
					default:
						DisplayImage = AudioDeviceImage.RaldaliaUnknown;
						_moduleName = new AudioDeviceModel { DisplayName = "Unknown", ModelId = modelId };
						break;
				}

				if (_moduleName != null)
				{
					RaisePropertyChanged("ModuleName");
				}
			}
			else
			{
				if (ModuleName?.ModelId == "300")
				{
					DisplayImage = AudioDeviceImage.EvraniaZipp;
				}
				else if (ModuleName?.ModelId == "200")
				{
					DisplayImage = AudioDeviceImage.EvraniaZippMini;
				}
				else
				{
					DisplayImage = AudioDeviceImage.EvraniaUnknown;
				}
			}
		}

		/// <summary>
		/// Marks only the entry for the given source as active, and marks it connected because it
		/// is in use.
		/// </summary>
		private void UpdateSourceInfo(RaldaliaAudioSource source)
		{
			if (RaldaliaSourceInfo == null)
				return;

			foreach (var sourceInfo in RaldaliaSourceInfo)
			{
				sourceInfo.Active = (sourceInfo.Source == source);
				if (sourceInfo.Active)
				{
					if (!sourceInfo.Connected)
					{
						sourceInfo.Connected = true;
					}
				}
			}
		}

		#endregion
	}

	public static class AudioDeviceCapabilityExtensions
	{
		/// <summary>
		/// SoftwareVersion must be an integer string: Convert.ToInt32 throws on other text and
		/// returns 0 for null, which counts as unsupported.
		/// </summary>
		public static bool IsFirmwareUpdateModeSupported(this AudioDevice device) => device.GetSoftwareVersionNumber() > 349;
		public static int GetSoftwareVersionNumber(this AudioDevice device) => Convert.ToInt32(device.SoftwareVersion);
	}
}

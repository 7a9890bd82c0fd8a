/*
 * Maps each parsed device command to an MvvmCross messenger message. Create switches on the
 * message type, picks a payload (the text data, the raw bytes or the command status) and builds
 * one message with the factory itself as sender. Types with no case yield null. Transparent MCU
 * traffic goes to two helpers that switch on the sub-command, one for get replies and one for
 * status changes, and each returns the null it was given for any sub-command it does not list. The
 * class keeps no state, but some message constructors read the device's current fields, so
 * GroupStatusMessage only records the prior group state and zone if Create runs before the device
 * is updated from the same command.
 */
using System;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model.Messages.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model.Messages.FirmwareUpdate;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Plugins.Messenger;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    /// <summary>
    /// Turns a parsed device command into the matching app message; returns null when the type is
    /// unhandled or the data is unusable.
    /// </summary>
    public class MessageFactory
    {
        /// <summary>
        /// Callers must handle a null result; several cases skip creation on empty data.
        /// </summary>
        public MvxMessage Create(DeviceCommands.AudioDeviceCommand message, AudioDevice device)
        {
            // The switch has no default branch, so any MessageType without a case leaves this null
            // and it is returned as is.
            MvxMessage appMessage = null;
            // The text data is read once here; the cases that need byte positions or a result code
            // read RawMessageData or CommandStatus from the command instead.
            var messageData = message.MessageData;
            var type = message.MessageType;

            switch(type)
            {
                // Name passes the data through unchecked, so an empty name still produces a
                // DeviceNameMessage.
                case AudioDeviceMessageType.Name:
                    appMessage = new DeviceNameMessage(this, device, messageData);
                    break;
                // int.Parse accepts a sign and surrounding white space, so "25" and " 25 " both
                // give 25, while "2.5" or a value beyond the int range throws out of Create.
                case AudioDeviceMessageType.VolumeControl:
                    // Empty volume data gives no message; non-numeric text still throws from
                    // int.Parse.
                    if (!string.IsNullOrEmpty(messageData))
                        appMessage = new VolumeMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceMessageType.Progress:
                    if(!string.IsNullOrEmpty(messageData))
                        appMessage = new ProgressMessage(this, device, messageData);
                    break;
                // String == is ordinal and case-sensitive, so a vendor reported as "Raldalia" does
                // not match and its module name is published.
                case AudioDeviceMessageType.ModuleName:
                    // Module names from RALDALIA devices are not published.
                    if(device.Vendor != "RALDALIA")
                        appMessage = new ModuleNameMessage(this, device, messageData);
                    break;
                // Response and unsolicited change share one message type.
                case AudioDeviceMessageType.PowerLevelResponse:
                case AudioDeviceMessageType.PowerLevelChanged:
                    // No empty check: null or non-numeric data throws here.
                    appMessage = new PowerMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceMessageType.PlayStateChange:
                    // There is no empty check here: null data throws ArgumentNullException and
                    // non-numeric text throws FormatException, both out of Create.
                    appMessage = new PlayStateChangedMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceMessageType.PlaybackControl:
                    // The command status, not the data, carries the result; only status 1 counts
                    // as success.
                    appMessage = new PlaybackControlMessage(this, device, (int)message.CommandStatus); 
                    break;
                // Starting a preset is reported as state 0, which maps to Playing.
                case AudioDeviceMessageType.PlayPreset:
                    appMessage = new PlayStateChangedMessage(this, device, 0);
                    break;
                // GetPlayData, like several cases below, passes the data unchecked, so empty
                // replies still yield a message.
                case AudioDeviceMessageType.GetPlayData:
                    appMessage = new PlayDataMessage(this, device, messageData);
                    break;
                // Both labels share one body. The gate here uses the command's DataLength, not the
                // text check used for volume.
                case AudioDeviceMessageType.CurrentEQ:
                case AudioDeviceMessageType.SetEQ:
                    // Empty EQ replies produce no message.
                    if(message.DataLength > 0)
                        appMessage = new EQMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetAllEQs:
                    appMessage = new AllEQsMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetChargingState:
                    appMessage = new ChargingStateMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetRoom:
                case AudioDeviceMessageType.SetRoom:
                    if(message.DataLength > 0)
                        appMessage = new RoomMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetAllRooms:
                    appMessage = new AllRoomsMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetColour:
                case AudioDeviceMessageType.SetColour:
                    // Unknown colour IDs are dropped silently instead of producing a message.
                    var colourSetting = ColourSettings.Presets.FirstOrDefault(x => x.ID == messageData);
                    // FirstOrDefault compares IDs with ordinal ==, takes the first preset when IDs
                    // repeat, and with null data matches only a preset whose ID is null.
                    if(colourSetting != null)
                        appMessage = new ColourMessage(this, device, colourSetting);
                    break;
                case AudioDeviceMessageType.PrivateMode:
                    if (!string.IsNullOrEmpty(messageData))
                        appMessage = new PrivateModeMessage(this, device, Convert.ToBoolean(int.Parse(messageData)));
                    break;
                case AudioDeviceMessageType.FirmwareUpdateMode:
                    if (!string.IsNullOrEmpty(messageData))
                        appMessage = new FirmwareUpdateModeMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetPresets:
                    appMessage = new PresetsMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetWiFiSSID:
                    appMessage = new WiFiSSIDMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetSerialNumber:
                    appMessage = new SerialNumberMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetSoftwareVersion:
                    appMessage = new SoftwareVersionMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.WiFiInfo:
                    appMessage = new WiFiMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.ScanWiFi:
                    appMessage = new WiFiScanMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.ConfigureNetwork:
                    // Here CommandStatus is passed as it is, unlike the playback control cases,
                    // which cast it to int first.
                    appMessage = new NetworkConfigMessage(this, device, message.CommandStatus);
                    break;
                case AudioDeviceMessageType.NetworkStatus:
                    appMessage = new NetworkStatusMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GroupStatus:
                    // GroupStatusMessage calls Contains on the data without a null check, so null
                    // data throws in its constructor. It also copies device.GroupState and
                    // device.Zone, so the device must not yet reflect this status.
                    appMessage = new GroupStatusMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.BluetoothCallStatus:
                    appMessage = new BluetoothCallStatusMessage(this, device, messageData);
                    break;
                // Source messages read the raw bytes, not the text data, because byte positions
                // carry meaning.
                case AudioDeviceMessageType.SourceInfo:
                    appMessage = new SourceInfoMessage(this, device, message.RawMessageData);
                    break;
                case AudioDeviceMessageType.SourceChanged:
                    appMessage = new SourceChangedMessage(this, device, message.RawMessageData);
                    break;
                case AudioDeviceMessageType.StereoPairInfo:
                case AudioDeviceMessageType.StereoPairChange:
                    // Info replies and unsolicited pair changes are parsed by the same message
                    // type from the text data.
                    appMessage = new StereoPairInfoMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.SetChannel:
                case AudioDeviceMessageType.GetChannel:
                    // Channel, music capabilities and firmware update replies are skipped when
                    // DataLength is zero, so their constructors only see non-empty payloads.
                    if(message.DataLength > 0)
                        appMessage = new ChannelChangedMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.GetMusicCapabilities:
                    if(message.DataLength > 0)
                        appMessage = new MusicCapabilitiesMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.FirmwareUpdate:
                    if(message.DataLength > 0)
                        appMessage = new FirmwareUpdateResponseMessage(this, device, messageData);
                    break;
                case AudioDeviceMessageType.SourcePlayControl:
                    // As with PlaybackControl, the result code comes from the command status and
                    // the data is ignored.
                    appMessage = new SourcePlaybackControlMessage(this, device, (int)message.CommandStatus);
                    break;
                // Vendor-transparent traffic is dispatched further by sub-command.
                case AudioDeviceMessageType.TransparentToMCU:
                    // The null appMessage is passed through and returned unchanged for unhandled
                    // sub-commands.
                    appMessage = CreateMessageRaldalia(message, device, appMessage);
                    break;
                case AudioDeviceMessageType.TransparentFromMCU:
                    // Status changes reuse the same message types as the matching get replies.
                    appMessage = CreateMessageRaldaliaStatusChange(message, device, appMessage);
                    break;
            }
            // A null result means no message should be published for this command.
            return appMessage;
        }

        /// <summary>
        /// Replies to get requests; bass, treble and balance throw on non-numeric data.
        /// </summary>
        private MvxMessage CreateMessageRaldalia(DeviceCommands.AudioDeviceCommand message, AudioDevice device, MvxMessage appMessage)
        {
            // messageData is the text payload. The source status case below reads RawMessageData
            // instead, because it needs the bytes.
            var messageData = message.MessageData;
            // Only Get sub-commands have cases here. A change sub-command such as BassChange
            // arriving as TransparentToMCU falls through and returns null.
            switch(message.SubCommand)
            {
                case AudioDeviceSubCommandType.GetBass:
                    // Bass, treble and balance are parsed as signed ints, so "-3" gives -3 and an
                    // empty payload throws FormatException.
                    appMessage = new BassMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceSubCommandType.GetTreble:
                    appMessage = new TrebleMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceSubCommandType.GetLoudness:
                    appMessage = new LoudnessMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.GetBrightness:
                    appMessage = new BrightnessMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.GetLogoBrightness:
                    appMessage = new LogoBrightnessMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.GetAutoPowerState:
                    appMessage = new AutoPowerStateMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.GetPosition:
                    appMessage = new PositionMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.GetBalance:
                    appMessage = new BalanceMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceSubCommandType.GetPackageNumber:
                    appMessage = new PackageNumberMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.GetSource:
                    appMessage = new SourceMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.GetSourceStatus:
                    // Source status keeps the byte form of the payload, like SourceInfo in Create.
                    appMessage = new SourceStatusMessage(this, device, message.RawMessageData);
                    break;
                case AudioDeviceSubCommandType.GetEQ:
                    // The qualifier selects the Raldalia EQMessage. An unqualified name binds
                    // first to a type in this file's own namespace, ahead of the imported Raldalia
                    // one.
                    appMessage = new Raldalia.EQMessage(this, device, messageData);
                    break;
                
            }
            // An unlisted sub-command returns the appMessage that was passed in, which Create
            // always supplies as null.
            return appMessage;
        }

        /// <summary>
        /// Unsolicited changes; mirrors the get mapping, without the package number case.
        /// </summary>
        private MvxMessage CreateMessageRaldaliaStatusChange(DeviceCommands.AudioDeviceCommand message, AudioDevice device, MvxMessage appMessage)
        {
            var messageData = message.MessageData;
            // Only Change sub-commands have cases here. A Get sub-command arriving as
            // TransparentFromMCU falls through and returns null.
            switch(message.SubCommand)
            {
                case AudioDeviceSubCommandType.BassChange:
                    // Each change builds the same message type as the matching get reply, so
                    // subscribers cannot tell a reply from a pushed change by type alone.
                    appMessage = new BassMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceSubCommandType.TrebleChange:
                    appMessage = new TrebleMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceSubCommandType.LoudnessChange:
                    appMessage = new LoudnessMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.BrightnessChange:
                    appMessage = new BrightnessMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.LogoBrightnessChange:
                    appMessage = new LogoBrightnessMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.AutoPowerStateChange:
                    appMessage = new AutoPowerStateMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.PositionChange:
                    appMessage = new PositionMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.BalanceChange:
                    // Balance changes go through the same int.Parse as the get path, so "-5" gives
                    // -5 and non-numeric text throws out of Create.
                    appMessage = new BalanceMessage(this, device, int.Parse(messageData));
                    break;
                case AudioDeviceSubCommandType.SourceChange:
                    appMessage = new SourceMessage(this, device, messageData);
                    break;
                case AudioDeviceSubCommandType.SourceStatusChange:
                    // Source status changes also use the raw bytes rather than the text data.
                    appMessage = new SourceStatusMessage(this, device, message.RawMessageData);
                    break;
                case AudioDeviceSubCommandType.EQChange:
                    appMessage = new Raldalia.EQMessage(this, device, messageData);
                    break;
                
            }
            // Returns the incoming null when the sub-command has no case.
            return appMessage;
        }
    }
}

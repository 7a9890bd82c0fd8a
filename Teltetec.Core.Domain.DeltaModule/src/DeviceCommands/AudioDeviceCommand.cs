/*
 * Models one command exchanged with an audio device: its command type, message type, status,
 * optional subcommand and payload. Subclasses set these fields in their constructors to build
 * outgoing commands. Parse works the other way and rebuilds a command from a received byte frame.
 * Fixed byte offsets give the header fields, and the payload starts at byte 10. How the payload
 * becomes MessageData depends on the message type.
 */
using System;
using System.Text;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class AudioDeviceCommand
    {
        /// <summary>
        /// Fixed for every instance and not settable.
        /// </summary>
        public int RemoteID { get { return 0xAAAA; } }
        public AudioDeviceCommandType CommandType { get; set; }
        public AudioDeviceMessageType MessageType { get; set; }
        public AudioDeviceCommandStatus CommandStatus { get; set; }

        public AudioDeviceSubCommandType SubCommand { get; set; }

        // command has timed out after this amount of times where we have attempted to send it, but we haven't
        // received an acknowledgement
        public virtual int MaxUnacknowledgedRetryCount
        {
            // Set commands get 40 unacknowledged attempts before timing out, and every other
            // command type gets 20; subclasses may override this.
            get => (CommandType == AudioDeviceCommandType.Set) ? 40 : 20;
        }

        public int CRC { get; set; }
        public int DataLength { get; set; }
        public string MessageData { get; set; }
        public byte[] RawMessageData { get; set; }

        /// <summary>
        /// Subclasses return true to mark their MessageData for masking; ConfigureNetworkCommand
        /// does, since its payload holds a Wi-Fi password.
        /// </summary>
        public virtual bool MaskMessageData { get { return false; } }

        /// <summary>
        /// Escapes backslashes and quotes so that a value can be joined into a JSON string.
        /// </summary>
        protected static string EscapeJson(string value)
        {
            // Null input gives null through the null-conditional. Backslashes are doubled first so
            // that the backslashes added before quotes are not doubled again, e.g. a"b\c becomes
            // a\"b\\c.
            return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        public static AudioDeviceCommand Parse(byte[] data)
        {
            try
            {
                AudioDeviceCommand command = new AudioDeviceCommand();

                // Byte 2 holds the command type, bytes 3–4 a big-endian message type, byte 5 the
                // status; bytes 6–9 are skipped and the payload starts at byte 10.
                command.CommandType = (AudioDeviceCommandType)Enum.Parse(typeof(AudioDeviceCommandType), data[2].ToString());

                var msbMessageType = data[3];
                var lsbMessageType = data[4];
                // E.g. data[3] = 0x01 and data[4] = 0x02 combine to 0x0102, which is 258.
                var messageType = (msbMessageType << 8) | lsbMessageType;
                command.MessageType = (AudioDeviceMessageType)Enum.Parse(typeof(AudioDeviceMessageType), messageType.ToString());

                command.CommandStatus = (AudioDeviceCommandStatus)data[5];
                // Negative for frames shorter than 10 bytes; RawMessageData then stays null.
                command.DataLength = data.Length - 10;

                if (command.DataLength > 0)
                {
                    command.RawMessageData = new byte[command.DataLength];
                    Array.Copy(data, 10, command.RawMessageData, 0, command.DataLength);
                }

                // For SourceInfo only the first payload byte is kept, as decimal text, e.g. byte
                // 0x05 becomes "5".
                if (command.MessageType == AudioDeviceMessageType.SourceInfo && data.Length > 10)
                {
                    command.MessageData = data[10].ToString();
                }
                else if (command.MessageType == AudioDeviceMessageType.TransparentToMCU ||
                         command.MessageType == AudioDeviceMessageType.TransparentFromMCU)
                {
                    // Transparent messages carry a big-endian subcommand in bytes 10–11. A frame
                    // shorter than 12 bytes throws here and Parse returns null.
                    var msbSubCommandType = data[10];
                    var lsbSubCommandType = data[11];
                    var subCommandType = (msbSubCommandType << 8) | lsbSubCommandType;
                    command.SubCommand = (AudioDeviceSubCommandType)Enum.Parse(typeof(AudioDeviceSubCommandType), subCommandType.ToString());
					
                    if (data.Length >= 13)
                    {
                        // The value after the subcommand is a single byte, stored as decimal text.
                        command.MessageData = data[12].ToString();
                    }
                }
                else
                {
                    // With a negative DataLength this call throws, so the frame is rejected
                    // through the catch below.
                    command.MessageData = Encoding.UTF8.GetString(data, 10, command.DataLength);
                }

                return command;
            }
            catch (Exception ex)
            {
                // Any failure, including an index past the end of a short frame or an unknown enum
                // name, is logged at debug level and yields null instead of throwing.
                Logger.Debug($"Failed to parse device message: {ex}");
            }

            return null;
        }
        
        public override string ToString()
        {
            // The short cast lets the message type be printed in hex next to its name.
            return $"0x{(short)MessageType:X} {MessageType} - CommandStatus {CommandStatus} - SubCommand {SubCommand} - DataLength {DataLength} - MessageData {MessageData.AsciiSafe()}";
        }
    }

}

// Stand-in for the maker's Wi-Fi speaker (a device that cannot be had here): the frame layout of its
// UDP protocol, as Teltetec.Core.Domain.DeltaModule's AudioDeviceCommandSender.BuildAndSend writes it and AudioDeviceCommand.Parse
// reads it.
using System;
using System.Linq;
using System.Text;

namespace Raldalia.Stubs.Speaker
{
    /// <summary>
    /// Message types (frame bytes 3-4) of the app's AudioDeviceMessageType, and the command types.
    /// </summary>
    internal static class MsgType
    {
        public const byte Get = 0x01, Set = 0x02;

        public const int SoftwareVersion = 0x005, SourceInfo = 0x00A, PlaybackControl = 0x028, SourceChanged = 0x032,
            PlayState = 0x033, Volume = 0x040, Firmware = 0x041, Name = 0x05A, GroupStatus = 0x067, NetworkStatus = 0x07C,
            ConfigureNetwork = 0x07D, FactoryReset = 0x096, PowerRequest = 0x100, PowerResponse = 0x101, PowerChanged = 0x102,
            BluetoothCall = 0x104, GetPresets = 0x113, SetPreset = 0x114, PlayPreset = 0x115, PlayData = 0x116,
            MusicCapabilities = 0x117, Progress = 0x118, Link = 0x1F6, UnLink = 0x1F7, StereoPairInfo = 0x1F8,
            StereoPairChange = 0x1F9, SetChannel = 0x200, GetChannel = 0x203, CurrentEQ = 0x204, GetRoom = 0x205,
            SetEQ = 0x206, SetRoom = 0x207, GetAllEQs = 0x20C, GetAllRooms = 0x20D, ScanWiFi = 0x20E, ModuleName = 0x210,
            WiFiInfo = 0x211, FirmwareUpdateMode = 0x212, JoinStereoPair = 0x215, LeaveStereoPair = 0x216,
            WiFiSsid = 0x21B, SerialNumber = 0x301, GetColour = 0x302, SetColour = 0x303, ChargingState = 0x504,
            PrivateMode = 0x505, SourcePlayControl = 0x506, TransparentFromMcu = 0xFE1, TransparentToMcu = 0xFE3;

        /// <summary>
        /// The constant's name of a message type, or its hex value when there is none.
        /// </summary>
        public static string NameOf(int type) =>
            typeof(MsgType).GetFields().FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == type)?.Name ?? $"0x{type:X3}";
    }

    /// <summary>
    /// One frame: <c>AA AA ct type-hi type-lo status seq seq len-hi len-lo payload</c>. Like the app, the
    /// payload is taken as everything after byte 10, whatever the length field says.
    /// </summary>
    internal sealed class Frame
    {
        /// <summary>Byte 2: 1 Get, 2 Set.</summary>
        public byte CommandType { get; private set; }

        /// <summary>Bytes 3-4, big-endian.</summary>
        public int Type { get; private set; }

        /// <summary>Byte 5 (the app always sends 0).</summary>
        public byte Status { get; private set; }

        /// <summary>Byte 6 (the app writes the same byte into 6 and 7).</summary>
        public byte Seq { get; private set; }

        /// <summary>Bytes 10 to the end.</summary>
        public byte[] Payload { get; private set; }

        /// <summary>True for the Raldalia transparent types 0xFE1 and 0xFE3.</summary>
        public bool IsTransparent => Type == MsgType.TransparentFromMcu || Type == MsgType.TransparentToMcu;

        /// <summary>Payload bytes 0-1 of a transparent frame, big-endian; 0 otherwise.</summary>
        public int SubCommand => IsTransparent && Payload.Length >= 2 ? (Payload[0] << 8) | Payload[1] : 0;

        /// <summary>The payload as UTF-8 text.</summary>
        public string Text => Encoding.UTF8.GetString(Payload);

        /// <summary>
        /// Reads a datagram; returns null when it is shorter than 10 bytes or lacks the AA AA start.
        /// </summary>
        public static Frame Parse(byte[] data)
        {
            if (data == null || data.Length < 10 || data[0] != 0xAA || data[1] != 0xAA)
            {
                return null;
            }

            var payload = new byte[data.Length - 10];
            Array.Copy(data, 10, payload, 0, payload.Length);
            return new Frame { CommandType = data[2], Type = (data[3] << 8) | data[4], Status = data[5], Seq = data[6], Payload = payload };
        }

        /// <summary>
        /// Builds a datagram with the 10-byte header and the payload.
        /// </summary>
        public static byte[] Build(byte commandType, int type, byte status, byte seq, byte[] payload)
        {
            payload = payload ?? Array.Empty<byte>();
            var buffer = new byte[10 + payload.Length];
            buffer[0] = 0xAA;
            buffer[1] = 0xAA;
            buffer[2] = commandType;
            buffer[3] = (byte)(type >> 8);
            buffer[4] = (byte)type;
            buffer[5] = status;
            buffer[6] = seq;
            buffer[7] = seq;
            buffer[8] = (byte)(payload.Length >> 8);
            buffer[9] = (byte)payload.Length;
            Array.Copy(payload, 0, buffer, 10, payload.Length);
            return buffer;
        }

        /// <summary>
        /// A transparent payload: the sub-command big-endian followed by the given value bytes.
        /// </summary>
        public static byte[] Transparent(int subCommand, params byte[] values)
        {
            var payload = new byte[2 + values.Length];
            payload[0] = (byte)(subCommand >> 8);
            payload[1] = (byte)subCommand;
            Array.Copy(values, 0, payload, 2, values.Length);
            return payload;
        }

        /// <summary>
        /// One log line describing the frame.
        /// </summary>
        public override string ToString()
        {
            var ct = CommandType == MsgType.Get ? "Get" : CommandType == MsgType.Set ? "Set" : $"ct{CommandType}";
            var body = IsTransparent
                ? $"sub=0x{SubCommand:X4}{(Payload.Length > 2 ? " value=" + string.Join(",", Payload[2..]) : string.Empty)}"
                : Payload.Length == 0 ? "(empty)" : $"'{Text.Replace("\r", "\\r").Replace("\n", "\\n")}'";
            return $"{ct} {MsgType.NameOf(Type)} (0x{Type:X3}) status={Status} seq=0x{Seq:X2} {body}";
        }
    }
}

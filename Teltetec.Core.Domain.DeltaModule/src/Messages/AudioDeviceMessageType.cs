/*
 * Numeric message codes for talking to devices. Every member has an explicit value, so reordering
 * or adding members never shifts an existing code. Values are not contiguous and run from 0x05 to
 * 0xFE3, so codes above 0xFF need more than one byte to hold.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public enum AudioDeviceMessageType
    {
        GetSoftwareVersion = 0x05,
        SourceInfo = 0x0A,
        PlaybackControl = 0x28,
        SourceChanged = 0x32,
        PlayStateChange =  0x33,
        VolumeControl = 0x40,
        FirmwareUpdate = 0x41,
        Name = 0x5A,
        GroupStatus = 0x67,
        NetworkStatus = 0x7C,
        ConfigureNetwork = 0x7D,
        FactoryReset = 0x96,
        /// <summary>
        /// Request, response and change codes for one setting sit side by side, here at 0x100,
        /// 0x101 and 0x102.
        /// </summary>
        PowerLevelRequest = 0x100,
        PowerLevelResponse = 0x101,
        PowerLevelChanged = 0x102,
        BluetoothCallStatus = 0x104,
        GetPresets = 0x113,
        SetPreset = 0x114,
        PlayPreset = 0x115,
        GetPlayData = 0x116,
        GetMusicCapabilities = 0x117,
        Progress = 0x118,
        /// <summary>
        /// Link and UnLink take adjacent codes, 0x1F6 and 0x1F7, and the stereo pair info and
        /// change codes follow at 0x1F8 and 0x1F9.
        /// </summary>
        Link = 0x1F6,
        UnLink = 0x1F7,
        StereoPairInfo = 0x1F8,
        StereoPairChange = 0x1F9,
        SetChannel = 0x200,
        GetChannel = 0x203,
        CurrentEQ = 0x204,
        GetRoom = 0x205,
        SetEQ = 0x206,
        SetRoom = 0x207,
        GetAllEQs = 0x20C,
        GetAllRooms = 0x20D,
        ScanWiFi = 0x20E,
        ModuleName = 0x210,
        WiFiInfo = 0x211,
        FirmwareUpdateMode = 0x212,
        JoinStereoPair = 0x215,
        LeaveStereoPair = 0x216,
        GetWiFiSSID = 0x21B,
        GetSerialNumber = 0x301,
        GetColour = 0x302,
        SetColour = 0x303,
        GetChargingState = 0x504,
        PrivateMode = 0x505,
        SourcePlayControl = 0x506,
        TransparentFromMCU = 0xFE1,
        TransparentToMCU = 0xFE3,
    }
}

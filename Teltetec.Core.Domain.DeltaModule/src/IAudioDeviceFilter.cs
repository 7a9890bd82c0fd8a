namespace Teltetec.Core.Domain.DeltaModule.Model
{
    /// <summary>
    /// Check has two forms: a whole device, or just a Wi-Fi BSSID string. NoFilter, OnlyEvrania
    /// and OnlyRaldalia switch presets.
    /// </summary>
    public interface IAudioDeviceFilter
    {
        string[] BSSIDPrefixes { get; set; }

        string[] Vendors { get; set; }

        void NoFilter();
        void OnlyEvrania();
        void OnlyRaldalia();
        bool Check(AudioDevice device);
        bool Check(string wifiBssId);
    }
}

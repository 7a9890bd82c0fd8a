/*
 * Audio-source state types: an extension that turns a byte array's first byte into an AudioSource,
 * a plain source-and-state pair, and a bindable Raldalia source record whose setters notify
 * listeners.
 */
using Teltetec.Core.Infrastructure.CoreTypes;
using MvvmCross.Core.ViewModels;
using System;

namespace Teltetec.Core.Domain.DeltaModule.Model.SettingStates
{
    public static class AudioSourceExtensions
    {
        public static AudioSource ToAudioSource(this byte[] data)
        {
            // None is what a null or empty array returns.
            AudioSource source = AudioSource.None;

            if (data != null && data.Length > 0) { 
                // Only the first byte is read; it is formatted as decimal text and parsed as the
                // enum's numeric value, so byte 2 yields (AudioSource)2.
                System.Enum.TryParse<AudioSource>($"{data[0]}", out source);
            }
            return source;
        }
    }

    public class AudioSourceInfo
    {
        public AudioSource Source { get; set; }
        public AudioSourceState State { get; set; }
    }
    
    /// <summary>
    /// Each setter goes through SetProperty, which stores the value and raises PropertyChanged only
    /// when it differs from the current one, so bound views refresh field by field.
    /// </summary>
    public class RaldaliaAudioSourceInfo : MvxNotifyPropertyChanged
    {
        private RaldaliaAudioSource _source;
        private DevicePreset _preset;
        private int _sourceId;
        private bool _connected;
        private bool _active;
        private Thumbnails _images;
        private string _title;
        private string _subtitle;

        public RaldaliaAudioSource Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }
        public DevicePreset Preset
        {
            get => _preset;
            set => SetProperty(ref _preset, value);
        }
        public int SourceId
        {
            get => _sourceId;
            set => SetProperty(ref _sourceId, value);
        }
        public bool Connected
        {
            get => _connected;
            set => SetProperty(ref _connected, value);
        }
        public bool Active
        {
            get => _active;
            set => SetProperty(ref _active, value);
        }
        public Thumbnails Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }


    }


}

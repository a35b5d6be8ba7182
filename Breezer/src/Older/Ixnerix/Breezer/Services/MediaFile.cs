/*
 * Describes an audio file. Format details such as sample rate, bit depth, channel count, length
 * and size are dependency properties, while cue points, tap-pad cues, tags, tempo and metadata
 * flags are plain fields. The default constructor creates both cue collections with this file as
 * owner and an empty tag dictionary; the path-taking constructors split a file name into Path and
 * Name. Consumers such as CueMarker turn sample positions into times with SamplesPerSecond and
 * SamplesPerMillisecond. Most format properties pass through Dispatch on both read and write,
 * unlike IsScanning and the plain fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Ixnerix.Breezer.Commands;
using Ixnerix.Shared;
using Res = Breezer.Resources.Localization;
using NAudio.Acm;

namespace Ixnerix.Breezer.Services
{
    [Serializable]
    public class MediaFile : FileSystemItem
    {
        public static readonly DependencyProperty HasCuePointsProperty = DependencyProperty.Register("HasCuePoints", typeof(bool), typeof(MediaFile), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ChunkDataProperty = DependencyProperty.Register("ChunkData", typeof(string), typeof(MediaFile), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// The TimeSpan property defaults to TimeSpan.Zero, because WPF rejects a null default
        /// for a value type when the type is registered.
        /// </summary>
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length", typeof(TimeSpan), typeof(MediaFile), new UIPropertyMetadata(TimeSpan.Zero));
        /// <summary>
        /// The cast makes the default a boxed long; a boxed int would not match the registered long
        /// type and registration would fail.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(long), typeof(MediaFile), new UIPropertyMetadata((long)0));
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(String), typeof(MediaFile), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(String), typeof(MediaFile), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty SamplesPerSecondProperty = DependencyProperty.Register("SamplesPerSecond", typeof(int), typeof(MediaFile), new UIPropertyMetadata(0));
        public static readonly DependencyProperty BitsPerSecondProperty = DependencyProperty.Register("BitsPerSecond", typeof(int), typeof(MediaFile), new UIPropertyMetadata(0));
        public static readonly DependencyProperty BitsPerSampleProperty = DependencyProperty.Register("BitsPerSample", typeof(int), typeof(MediaFile), new UIPropertyMetadata(0));
        /// <summary>
        /// Channels alone has a nonzero default, two; the other numeric format values start at 0.
        /// </summary>
        public static readonly DependencyProperty ChannelsProperty = DependencyProperty.Register("Channels", typeof(int), typeof(MediaFile), new UIPropertyMetadata(2));
        public static readonly DependencyProperty IsScanningProperty = DependencyProperty.Register("IsScanning", typeof(bool), typeof(MediaFile), new UIPropertyMetadata(false));

        CuePoints cues;
        CuePoints tapPadCues;
        Dictionary<String, String> tags;
        int tempo;
        bool hasAcidMetadata;
        bool hasMumaMetadata;

        #region Properties

        public bool HasMumaMetadata
        {
            get { return hasMumaMetadata; }
            set { hasMumaMetadata = value; }
        }

        public bool HasAcidMetadata
        {
            get { return hasAcidMetadata; }
            set { hasAcidMetadata = value; }
        }

        public int Tempo
        {
            get { return tempo; }
            // Values above 250 are stored as 0, so 300 becomes 0 while 120 is kept; zero and
            // negative values pass through unchanged.
            set { tempo = value > 250 ? 0 : value; }
        }

        /// <summary>
        /// Only the reference is read-only; callers add and remove tags on the shared dictionary
        /// itself.
        /// </summary>
        public Dictionary<String, String> Tags { get { return tags; } }

        public int CuePointsCount
        {
            get
            {
                // Cues can be set to null through its setter, in which case the count is 0.
                if (cues != null)
                    return cues.Points.Count;
                return 0;
            }
        }

        public bool HasCuePoints
        {
            // Needs strictly more points than the MinCuePointsNumber setting: with a minimum of 1,
            // a single point gives false and two give true.
            get { return cues != null && cues.Points.Count > ServiceBase.Settings.MinCuePointsNumber; }
        }

        public CuePoints Cues
        {
            get { return cues; }
            set { cues = value; }
        }

        public CuePoints TapPadCues
        {
            get { return tapPadCues; }
            set { tapPadCues = value; }
        }

        public String ChunkData
        {
            get
            {
                return this.Dispatch(() => (String)GetValue(ChunkDataProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(ChunkDataProperty, value));
            }
        }

        public TimeSpan Length
        {
            get
            {
                return this.Dispatch(() => (TimeSpan)GetValue(LengthProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(LengthProperty, value));
            }
        }

        public long Size
        {
            get
            {
                return this.Dispatch(() => (long)GetValue(SizeProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(SizeProperty, value));
            }
        }

        public String Format
        {
            get
            {
                return this.Dispatch(() => (String)GetValue(FormatProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(FormatProperty, value));
            }
        }

        public String Type
        {
            get
            {
                return this.Dispatch(() => (String)GetValue(TypeProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(TypeProperty, value));
            }
        }

        public int SamplesPerSecond
        {
            get
            {
                return this.Dispatch(() => (int)GetValue(SamplesPerSecondProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(SamplesPerSecondProperty, value));
            }
        }

        public float SamplesPerMillisecond
        {
            get
            {
                // Example: 44100 Hz gives 44.1. The float division keeps the fraction that integer
                // division would drop, and a zero rate gives 0.
                return SamplesPerSecond / 1000f;
            }
        }

        public int BitsPerSecond
        {
            get
            {
                return this.Dispatch(() => (int)GetValue(BitsPerSecondProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(BitsPerSecondProperty, value));
            }
        }

        public int BitsPerSample
        {
            get
            {
                return this.Dispatch(() => (int)GetValue(BitsPerSampleProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(BitsPerSampleProperty, value));
            }
        }

        public int Channels
        {
            get
            {
                return this.Dispatch(() => (int)GetValue(ChannelsProperty));
            }
            set
            {
                this.Dispatch(Action => SetValue(ChannelsProperty, value));
            }
        }

        public bool IsScanning
        {
            get { return (bool)GetValue(IsScanningProperty); }
            set { SetValue(IsScanningProperty, value); }
        }

        public string LenghtAsString
        {
            // Milliseconds are padded to three digits, so 7 ms appears as "007"; hours come from
            // the Hours component, so whole days are not shown.
            get { return String.Format("{0:00}:{1:00}:{2:0}.{3:00#}", Length.Hours, Length.Minutes, Length.Seconds, Length.Milliseconds); }
        }

        public String FileName
        {
            // Same Path-plus-Name combination as the base FullName.
            get { return System.IO.Path.Combine(Path, Name); }
        }

        public string SizeAsString
        {
            // Size is read through Dispatch and then formatted by the shared helper.
            get { return SizeToString(Size); }
        }

        #endregion

        #region ctor

        public MediaFile() 
            : base()
        {
            tags = new Dictionary<String, String>();
            // Both cue collections receive this file as their owner.
            cues = new CuePoints(this);
            tapPadCues = new CuePoints(this);
        }

        public MediaFile(String name)
            : this()
        {
            // Example: "C:\Audio\take.wav" gives Path "C:\Audio" and Name "take.wav"; a bare file
            // name gives an empty Path.
            Path = System.IO.Path.GetDirectoryName(name);
            Name = System.IO.Path.GetFileName(name);
        }

        public MediaFile(String path, String name)
            : this(name)
        {
            // Runs after this(name) has split name, so Path is replaced by the given path while
            // Name keeps only the file part: ("D:\Set", "sub\a.wav") ends with Path "D:\Set" and
            // Name "a.wav".
            Path = path;
        }

        #endregion

    }
}

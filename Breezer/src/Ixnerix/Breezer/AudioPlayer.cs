/*
 * Plays audio files through an NAudio output device and feeds the data that WPF visualizers need:
 * transport state, volume, repeat ranges, beat events, FFT data and a waveform. Load makes sure a
 * device exists, picks a decoder by file extension and wraps it in a LoopStream. It then
 * initializes the device with that stream and starts waveform generation on a BackgroundWorker. At
 * runtime the stream's Sample events feed the spectral aggregator, and its volume events act as a
 * position tick that updates the time label and fires beats. Failures route to
 * FirePlayerIssueNotification, which throttles its work and reloads the current media file.
 * InitializeVisualizationEngine must run before playback produces samples and before Load, because
 * it creates the spectral aggregator, wires the worker handlers and sets the nonzero point count
 * that waveform generation needs.
 */
#region References
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Ixnerix.Breezer.Decoders;
using Ixnerix.Breezer.Services;
using WPFSoundVisualizationLib;
using ExitEventArgs = System.Windows.ExitEventArgs;
using Path = System.IO.Path;
#endregion

namespace Ixnerix.Breezer
{
    #region Audio Player
    public class AudioPlayer : PropertyChangeNotifyClass, IDisposable, IWaveformPlayer
    {
        /// <summary>
        /// Written only by OnVolumeChangeHandler, so it is null until the first stream volume
        /// event, and no change notification is raised for it.
        /// </summary>
        public string CurrentPositionAsString { get { return currentPositionAsString; } }

        /// <summary>
        /// Derived from Volume, which reports 1 when no stream is loaded, so the player never reads
        /// as muted without a file.
        /// </summary>
        public bool IsMuted
        {
            get { return Volume == 0; }
        }

        public string Name { get { return name; } }

        public bool EnableBeatEvent
        {
            get { return enableBeatEvent; }
            set { enableBeatEvent = value; }
        }

        /// <summary>
        /// LoopStream uses -1 as the "unset" value for each bound, and a range counts only when
        /// both bounds are set.
        /// </summary>
        public bool HasRepeatRange
        {
            get
            {
                if (loopStream == null)
                    return false;

                return loopStream.RepeatEnd != -1 && loopStream.RepeatStart != -1;
            }
        }

        public double RepeatStart
        {
            // Without a stream the getter triggers the issue/recovery path and returns -1, while
            // RepeatEnd's getter just returns -1; the setters are the other way round.
            get
            {
                if (loopStream == null)
                {
                    FirePlayerIssueNotification();
                    return -1;
                }

                return loopStream.RepeatStart;
            }
            set
            {
                if (loopStream == null) return;
                // Notifications and RepeatRangeChanged fire only on an actual change, so assigning
                // the same value raises nothing.
                if (loopStream.RepeatStart != value)
                {
                    loopStream.RepeatStart = value;
                    NotifyPropertyChanged("RepeatStart");
                    if (RepeatRangeChanged != null)
                        RepeatRangeChanged(this, PlayerEventArgs.Empty);
                }
            }
        }

        public double RepeatEnd
        {
            get
            {
                if (loopStream == null)
                    return -1;

                return loopStream.RepeatEnd;
            }
            // With no stream this setter starts recovery, unlike RepeatStart's setter, which
            // silently ignores the value.
            set
            {
                if (loopStream == null)
                {
                    FirePlayerIssueNotification();
                    return;
                }

                if (loopStream.RepeatEnd != value)
                {
                    loopStream.RepeatEnd = value;
                    NotifyPropertyChanged("RepeatEnd");
                    if (RepeatRangeChanged != null)
                        RepeatRangeChanged(this, PlayerEventArgs.Empty);
                }
            }
        }

        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        public float MinDb { get; set; }

        public float MaxDb { get; set; }

        private Dispatcher Dispatcher
        {
            // Resolved from the running WPF application on each access, so it fails once
            // Application.Current is gone.
            get { return Application.Current.Dispatcher; }
        }

        public bool IsPlaying
        {
            get
            {
                if (device == null) return false;
                return device.PlaybackState == PlaybackState.Playing;
            }
        }

        public bool Loop
        {
            get
            {
                if (loopStream == null)
                    return false;

                return loopStream.EnableLooping;
            }
            // Goes through ToggleLooping with fromUI true, so turning looping on also jumps to the
            // repeat start and raises LoopingStateChanged.
            set
            {
                ToggleLooping(value, true);
            }
        }

        public float Volume
        {
            get
            {
                if (loopStream == null)
                    return 1;

                return loopStream.Volume;
            }
            // lastVolume is recorded even with no stream loaded, so CreateInputStream can apply it
            // to the next stream that is opened.
            set
            {
                lastVolume = value;

                if (loopStream == null)
                    return;

                loopStream.Volume = value;
            }
        }

        /// <summary>
        /// Milliseconds into the current stream; reads 0 without a stream.
        /// </summary>
        public double Position
        {
            get
            {
                if (loopStream == null)
                    return 0;

                return loopStream.CurrentTime.TotalMilliseconds;
            }
            // Ignored for non-seekable streams; a seek that throws goes to the recovery path,
            // which may reload the whole file.
            set
            {
                if (loopStream == null || !loopStream.CanSeek)
                {
                    return;
                }

                try
                {
                    loopStream.CurrentTime = TimeSpan.FromMilliseconds(value);                    
                }
                catch 
                {
                    FirePlayerIssueNotification();
                }
            }
        }

        public double Duration
        {
            get
            {
                if (loopStream == null)
                    return 0;

                return loopStream.TotalTime.TotalMilliseconds;
            }
        }

        public event EventHandler<SampleEventArgs> OnSample;
        public event EventHandler<StreamVolumeEventArgs> OnVolumeChange;
        public event EventHandler<PlayerEventArgs> PlaybackStopped;
        public event EventHandler<PlayerEventArgs> RepeatRangeChanged;
        public event EventHandler<PlayerEventArgs> PlaybackStarted;
        public event EventHandler<PlayerEventArgs> LoopingStateChanged;
        public event EventHandler<PlayerEventArgs> Beat;
        public event EventHandler<PlayerEventArgs> Resetted;
        /// <summary>
        /// One worker is shared by every waveform generation; its handlers are attached in
        /// InitializeVisualizationEngine, not in the constructor.
        /// </summary>
        readonly BackgroundWorker waveformGenerateWorker = new BackgroundWorker();
        /// <summary>
        /// Default FFT size used until InitializeVisualizationEngine replaces it from settings or
        /// its argument.
        /// </summary>
        int fftDataSize = (int)FFTDataSize.FFT1024;

        /// <summary>
        /// The limiter stopwatch is created stopped; FirePlayerIssueNotification starts it on the
        /// first reported issue.
        /// </summary>
        public AudioPlayer(string name)
        {
            this.name = name;
            WireEvents();

            playerIssueNotificationLimiter = new Stopwatch();
        }

        /// <summary>
        /// fps is copied to each new LoopStream in CreateInputStream; with the one-argument
        /// constructor it stays 0.
        /// </summary>
        public AudioPlayer(string name, int fps)
            : this(name)
        {
            this.fps = fps;
        }

        void WireEvents()
        {
            Application.Current.Exit += Current_Exit;
        }

        /// <summary>
        /// On application exit the stream is stopped and closed, but the device itself is disposed
        /// only by Dispose.
        /// </summary>
        void Current_Exit(object sender, ExitEventArgs e)
        {
            Stop();
            CloseFile();
        }

        #region Reset

        /// <summary>
        /// Soft reset: stop, close the stream, dispose the device and null it, so that Load's
        /// EnsureDeviceCreated builds a fresh device for the same media. inReset blocks re-entry
        /// while this runs. Any exception shows an error box and shuts the application down.
        /// </summary>
        public void TryReset()
        {
            if (inReset) return;

            try
            {
                inReset = true;
                Stop(true);
                UnloadFile();
                GC.KeepAlive(device);
                device.Dispose();
                device = null;

                Load(mediaFile, true);
                if (Resetted != null)
                    Resetted(this, PlayerEventArgs.Empty);
            }
            catch (Exception ex)
            {
                SharedFunctions.ShowErrorBox("An error has occured when I tried a soft-reset of the audio device. Now the Breezer will be closed. " + ex.Message);
                Application.Current.Shutdown();
            }
            finally
            {
                inReset = false;
            }
        }
        #endregion

        #region Transport

        /// <summary>
        /// Starts only when a device and a stream both exist and the device is not already playing;
        /// in every other case it returns without raising IsPlaying or PlaybackStarted. The events
        /// are raised outside the lock.
        /// </summary>
        public void Play(bool fromUI = false)
        {
            lock (this)
            {
                if (device != null && loopStream != null)
                {
                    if (device.PlaybackState != PlaybackState.Playing)
                    {
                        device.Play();
                    }
                    else
                        return;
                }
                else
                    return;
            }

            NotifyPropertyChanged("IsPlaying");

            if (PlaybackStarted != null)
                PlaybackStarted(this, new PlayerEventArgs(fromUI));
        }

        /// <summary>
        /// Acts only when the device exists and is not already stopped, so stopping from Paused
        /// also rewinds to 0 on seekable streams. PlaybackStopped fires only when a stop actually
        /// happened.
        /// </summary>
        public void Stop(bool fromUI = false)
        {
            if (device != null && device.PlaybackState != PlaybackState.Stopped)
            {
                device.Stop();
                if (loopStream.CanSeek)
                    Position = 0;

                NotifyPropertyChanged("IsPlaying");
            }
            else
                return;

            if (PlaybackStopped != null)
                PlaybackStopped(this, new PlayerEventArgs(fromUI));
        }

        /// <summary>
        /// Closes the stream but keeps the output device for reuse by the next Load.
        /// </summary>
        public void UnloadFile()
        {
            Stop(false);
            CloseFile();
        }

        public void ToggleMute(bool fromUI = false)
        {
            if (IsMuted)
            {
                Unmute();
            }
            else
            {
                Mute();
            }
        }

        /// <summary>
        /// oldVolume is saved only when the volume is positive, so a second Mute cannot overwrite
        /// the saved level with 0.
        /// </summary>
        public void Mute(bool fromUI = false)
        {
            if (Volume > 0)
            {
                oldVolume = Volume;
                Volume = 0;
            }
        }

        /// <summary>
        /// Restores oldVolume, which is still 0 if Mute never ran at a positive volume, in which
        /// case the player stays silent.
        /// </summary>
        public void Unmute(bool fromUI = false)
        {
            if (Volume == 0)
            {
                Volume = oldVolume;
            }
        }

        /// <summary>
        /// Does nothing without a stream or when the state is unchanged, so no events fire then.
        /// Turning looping on while a range exists jumps to RepeatStart, which Convert.ToInt32
        /// rounds to whole milliseconds, e.g. 1500.5 becomes 1500. lastLoopPlayerFlag carries the
        /// choice over to the next Load.
        /// </summary>
        public void ToggleLooping(bool value, bool fromUI = false)
        {
            if (loopStream == null || loopStream.EnableLooping == value) return;

            if (loopStream != null)
            {
                loopStream.EnableLooping = value;

                if (HasRepeatRange)
                {
                    if (value)
                    {
                        Position = Convert.ToInt32(RepeatStart);
                    }
                }
            }

            lastLoopPlayerFlag = value;

            NotifyPropertyChanged("Loop");

            if (LoopingStateChanged != null)
                LoopingStateChanged(this, PlayerEventArgs.Empty);
        }

        /// <summary>
        /// Raises IsPlaying even when already paused and fires no Pause event; the position is
        /// kept, unlike Stop.
        /// </summary>
        public void Pause(bool fromUI = false)
        {
            if (device == null)
                return;

            if (device.PlaybackState != PlaybackState.Paused)
            {
                device.Pause();
            }

            NotifyPropertyChanged("IsPlaying");
        }

        /// <summary>
        /// Stream and device teardown happen under the same lock as Play; the Exit handler is
        /// unhooked only if the application object still exists.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                Stop();
                CloseFile();
                if (device != null)
                {
                    device.Dispose();
                    device = null;
                }
            }
            if (Application.Current != null)
                Application.Current.Exit -= Current_Exit;
            GC.SuppressFinalize(this);
        }

        #endregion

        #region File Operations

        /// <summary>
        /// Switches to a new media file and reuses the previous repeat range when the settings ask
        /// for it. The old range is captured before the previous stream is closed. mediaFile is
        /// assigned only after OpenFile succeeds, so a failed open leaves the previous media in
        /// place for TryReset and recovery. enableAutoPlay is not read here.
        /// </summary>
        public void Load(MediaFile media, bool enableAutoPlay = true)
        {
            if (loopStream != null)
            {
                // Updated only when a stream existed, so a first Load keeps the fields at their
                // default of 0.
                oldRepeatEnd = loopStream.RepeatEnd;
                oldRepeatStart = loopStream.RepeatStart;

                Stop();
                CloseFile();
            }

            EnsureDeviceCreated();

            try
            {
                filename = media.FileName;
                OpenFile(media.FileName);

                this.mediaFile = media;

                loopStream.EnableLooping = lastLoopPlayerFlag;

                // The range is reapplied only when looping was on; with looping off and the
                // setting on, the new stream keeps whatever range it starts with.
                if (!Ixnerix.Breezer.Services.ServiceBase.Settings.TryToKeepRepeatRangeOnFileLoad)
                {
                    ClearRepeatRange();
                }
                else
                {
                    if (lastLoopPlayerFlag)
                    {
                        // Only the end is clamped to the new file's length, e.g. an old end of
                        // 90000 ms on a 60000 ms file becomes 60000; the start is reused as is.
                        loopStream.RepeatEnd = oldRepeatEnd > media.Length.TotalMilliseconds ? media.Length.TotalMilliseconds : oldRepeatEnd;
                        loopStream.RepeatStart = oldRepeatStart;

                        Position = Convert.ToInt32(RepeatStart);
                    }
                }

                FileName = filename;

                NotifyPropertyChanged("Duration");
            }
            catch (NAudio.MmException)
            {
                // Unknown-format errors show an 8-second info bar and rethrow with FileName still
                // set; every other failure clears FileName before rethrowing.
                Workspace.ShowInfoBarMessage("Can not playback the file. Unknown file format.", 8 * 1000);
                throw;
            }
            catch
            {
                FileName = string.Empty;
                throw;
            }

        }

        /// <summary>
        /// Order matters: the stream must exist before device.Init, and waveform generation later
        /// reads the file through the filename field set here.
        /// </summary>
        void OpenFile(string filename)
        {
            this.filename = filename;
            CreateInputStream(filename);
            device.Init(loopStream);
            GenerateWaveformData(filename);
        }

        /// <summary>
        /// Extension matching is case-insensitive through ToLower; an unsupported extension throws
        /// InvalidOperationException, which Load's catch-all handles by clearing FileName. Each new
        /// stream gets the remembered volume, both event handlers and the fps.
        /// </summary>
        void CreateInputStream(string filename)
        {
            Workspace.ShowStatusMessage("Reading...");
            string extension = Path.GetExtension(filename).ToLower();

            if (extension == ".wav")
            {
                loopStream = OpenWavStream(filename);
            }
            else if (extension == ".mp3")
            {
                loopStream = OpenMp3Stream(filename);
            }
            else if (extension == ".aif" || extension == ".aiff")
            {
                loopStream = OpenAiffStream(filename);
            }
            else if (extension == ".flac")
            {
                loopStream = OpenFlacStream(filename);
            }
            else if (extension == ".rex" || extension == ".rx2" || extension == ".rx1" || extension == ".rcy")
            {
                loopStream = OpenRexStream(filename);
            }
            else
            {
                throw new InvalidOperationException("Unknown file extension");
            }
            loopStream.Volume = lastVolume;

            loopStream.Sample += OnSampleHandler;
            loopStream.StreamVolumeChanged += OnVolumeChangeHandler;
            loopStream.Fps = fps;
        }

        /// <summary>
        /// Handlers are detached before Dispose so late events cannot reach this player. Dispose
        /// errors are swallowed, breaking only under a debugger, and loopStream is nulled whether
        /// or not Dispose throws.
        /// </summary>
        void CloseFile()
        {
            if (loopStream == null) return;
            
            try
            {
                loopStream.Sample -= OnSampleHandler;
                loopStream.StreamVolumeChanged -= OnVolumeChangeHandler;
                GC.KeepAlive(loopStream);
                loopStream.Dispose();
            }
            catch
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
            }
            loopStream = null;
        }

        /// <summary>
        /// flipFlop starts false, so only every second sample pair reaches the spectral aggregator
        /// (pairs 2, 4, 6, ...), while OnSample subscribers get every pair.
        /// </summary>
        void OnSampleHandler(object sender, SampleEventArgs e)
        {
            if (flipFlop)
                spectralAggregator.Add(e.Left, e.Right);

            flipFlop = !flipFlop;
            if (OnSample != null)
                OnSample(this, e);
        }

        /// <summary>
        /// Used as the playback tick: it refreshes Position bindings and rebuilds the
        /// "position-length" label. For beats, the position in ms is converted to a sample index
        /// and compared with the nearest cue. Example: 44.1 samples/ms at 1000 ms gives target
        /// 44100 and a tolerance of 1323 samples, so a cue at 45000 (900 away) fires Beat. Beat can
        /// fire on several consecutive ticks near the same cue, and every tick sorts all the cues.
        /// </summary>
        void OnVolumeChangeHandler(object sender, StreamVolumeEventArgs e)
        {
            NotifyPropertyChanged("Position");

            currentPositionAsString = String.Format("{0}-{1}", FormatTimeSpan(TimeSpan.FromMilliseconds(Position)), FormatTimeSpan(mediaFile.Length));

            if (EnableBeatEvent && mediaFile.HasCuePoints)
            {
                double target = Position * mediaFile.SamplesPerMillisecond;
                var closest = mediaFile.Cues.Points.OrderBy(n => Math.Abs(n.Position - target)).First();
                if (Math.Abs(target - closest.Position) < mediaFile.SamplesPerMillisecond * 30)
                {
                    var beatHandler = Beat;
                    if (beatHandler != null)
                        beatHandler(this, PlayerEventArgs.Empty);
                }
            }
            
            if (OnVolumeChange != null)
                OnVolumeChange(this, e);
        }

        /// <summary>
        /// Compressed MP3 frames are converted to PCM and wrapped in BlockAlignReductionStream, so
        /// reads and seeks that are not block-aligned are absorbed before LoopStream sees them.
        /// </summary>
        static LoopStream OpenMp3Stream(string fileName)
        {
            var mp3Reader = new Mp3FileReader(fileName);
            try
            {
                var pcmStream = NAudio.Wave.WaveFormatConversionStream.CreatePcmStream(mp3Reader);
                var blockAlignedStream = new BlockAlignReductionStream(pcmStream);
                return new LoopStream(blockAlignedStream);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// PCM and IEEE-float WAV data are passed straight through; any other encoding is converted
        /// to PCM and block-aligned first.
        /// </summary>
        static LoopStream OpenWavStream(string fileName)
        {
            WaveStream WaveReader = new WaveFileReader(fileName);
            try
            {
                if (WaveReader.WaveFormat.Encoding != WaveFormatEncoding.Pcm && WaveReader.WaveFormat.Encoding != WaveFormatEncoding.IeeeFloat)
                {
                    WaveReader = NAudio.Wave.WaveFormatConversionStream.CreatePcmStream(WaveReader);
                    WaveReader = new BlockAlignReductionStream(WaveReader);
                }
                return new LoopStream(WaveReader);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// AIFF, FLAC and REX-family readers are wrapped directly, with no format conversion.
        /// </summary>
        static LoopStream OpenAiffStream(string fileName)
        {
            var reader = new AiffFileReader(fileName);
            try
            {
                return new LoopStream(reader);
            }
            catch
            {
                throw;
            }
        }

        static LoopStream OpenFlacStream(string fileName)
        {
            var reader = new FLACFileReader(fileName);
            try
            {
                return new LoopStream(reader);
            }
            catch
            {
                throw;
            }
        }

        static LoopStream OpenRexStream(string fileName)
        {
            var reader = new REXFileReader(fileName);
            try
            {
                return new LoopStream(reader);
            }
            catch
            {
                throw;
            }
        }
        
        #endregion

        /// <summary>
        /// With no device one is created. An existing DirectSoundOut is reused only when
        /// ReuseSoundDevice is on, after sleeping half of RequestedLatency (e.g. 100 ms gives 50
        /// ms). Every other existing device is disposed and recreated.
        /// </summary>
        void EnsureDeviceCreated()
        {
            if (device == null)
            {
                CreateDevice();
            }
            else
            {
                if (Ixnerix.Breezer.Services.ServiceBase.Settings.ReuseSoundDevice && device is DirectSoundOut)
                {
                    if (device is DirectSoundOut)
                    {
                        System.Threading.Thread.Sleep(Ixnerix.Breezer.Services.ServiceBase.Settings.RequestedLatency / 2);
                        return;
                    }
                }
                else
                {
                    CreateDevice();
                }
            }
        }

        /// <summary>
        /// The old device is disposed first, then a new one is chosen by the AudioDriver string; a
        /// value matching none of the four branches leaves device null, and OpenFile's device.Init
        /// then fails.
        /// </summary>
        void CreateDevice()
        {
            if (device != null)
            {
                GC.KeepAlive(device);
                device.Dispose();
                device = null;
            }

            if (Ixnerix.Breezer.Services.ServiceBase.Settings.AudioDriver == "DirectSound")
            {
                device = new DirectSoundOut(Ixnerix.Breezer.Services.ServiceBase.Settings.RequestedLatency);
            }
            else if (Ixnerix.Breezer.Services.ServiceBase.Settings.AudioDriver == "ASIO")
            {
                try
                {
                    // An ASIO name that is empty or "Unknown" is treated like a failed
                    // constructor. Both fall back to DirectSound and rewrite the settings, so
                    // later loads go straight to DirectSound.
                    if (Ixnerix.Breezer.Services.ServiceBase.Settings.LastAsioDriverUsed == "Unknown" || string.IsNullOrEmpty(Ixnerix.Breezer.Services.ServiceBase.Settings.LastAsioDriverUsed))
                        throw new ApplicationException("Invalid ASIO driver name.");

                    device = new AsioOut(Ixnerix.Breezer.Services.ServiceBase.Settings.LastAsioDriverUsed);
                }
                catch (Exception ex)
                {
                    SharedFunctions.ShowErrorBox("Can not create an ASIO device named '" + Ixnerix.Breezer.Services.ServiceBase.Settings.LastAsioDriverUsed + "'. Falling back to DirectX. Please check the program options to correct ASIO settings.\r\n\r\n" + ex.Message);
                    Ixnerix.Breezer.Services.ServiceBase.Settings.AudioDriver = "DirectSound";
                    Ixnerix.Breezer.Services.ServiceBase.Settings.LastAsioDriverUsed = "Unknown";
                    device = new DirectSoundOut(Ixnerix.Breezer.Services.ServiceBase.Settings.RequestedLatency);
                }
            }
            else if (Ixnerix.Breezer.Services.ServiceBase.Settings.AudioDriver == "WaveOut")
            {
                device = new WaveOut();
            }
            else if (Ixnerix.Breezer.Services.ServiceBase.Settings.AudioDriver == "WASPI")
            {
                // The driver key is matched as spelled here; the share mode, event sync and
                // latency all come from the settings.
                device = new WasapiOut(Ixnerix.Breezer.Services.ServiceBase.Settings.EnableWaspiExclusiveMode ? AudioClientShareMode.Exclusive : AudioClientShareMode.Shared, Ixnerix.Breezer.Services.ServiceBase.Settings.UseWaspiEventSync, Ixnerix.Breezer.Services.ServiceBase.Settings.RequestedLatency);
            }
        }

        /// <summary>
        /// Recovery path. Once more than 20 issues have been counted, the user is asked once
        /// whether to restart: Yes starts a new process and shuts down, No abandons recovery for
        /// this call. Throttling: the first call only starts the stopwatch. Calls within 3000 ms of
        /// that are ignored; a later call counts an issue, stops, reloads mediaFile and resets the
        /// stopwatch, and Reset also stops it. Example: calls at 0 s and 1 s do nothing, a call at
        /// 4 s reloads, and the next call restarts timing.
        /// </summary>
        void FirePlayerIssueNotification()
        {
            if (Debugger.IsAttached)
                Debugger.Break();

            if (playerIssues > 20 && !playerIssueMessageBoxShown) // way too many issues!
            {
                playerIssueMessageBoxShown = true;

                if (MessageBox.Show("There were many issues with the player Breezer has tried to restore the application state but probably failing. Please report this problem to us so we can work it out.\r\n\r\nDo you want to restart Breezer?", Ixnerix.Breezer.Services.ServiceBase.Settings.ProductName,
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    return;
                }
                else
                {
                    Process.Start("Breezer.exe");
                    Application.Current.Shutdown();
                }
            }

            if (playerIssueNotificationLimiter.ElapsedMilliseconds > 3000) 
            {
                if (mediaFile == null)
                    return;

                playerIssues++;

                Workspace.ShowInfoBarMessage("An error has occurred with the file you're listening to. Breezer has tried to restore the player.", 3000);
                Stop();
                Load(mediaFile, true);
                playerIssueNotificationLimiter.Reset();
            }
            else
            {
                if (!playerIssueNotificationLimiter.IsRunning)
                {
                    playerIssueNotificationLimiter.Start();
                }
            }
        }

        /// <summary>
        /// Hours come from TotalHours, so spans over a day are not wrapped; without hours the
        /// Minutes component wraps. Example: 3725.5 s prints "01:02:05.500" with hours and
        /// "02:05.500" without.
        /// </summary>
        string FormatTimeSpan(TimeSpan span)
        {
            if (Ixnerix.Breezer.Services.ServiceBase.Settings.ShowHoursInLabels)
                return string.Format("{0:00}:{1:00}:{2:00}.{3:000}", (int)span.TotalHours, span.Minutes, span.Seconds, span.Milliseconds);

            return string.Format("{0:00}:{1:00}.{2:000}", span.Minutes, span.Seconds, span.Milliseconds);
        }

        /// <summary>
        /// Created in InitializeVisualizationEngine, fed by OnSampleHandler on the audio side and
        /// read by GetFFTData.
        /// </summary>
        SampleAggregator spectralAggregator;
        /// <summary>
        /// Recreated for each waveform run and fed by waveStream_Sample on the worker thread during
        /// Read.
        /// </summary>
        SampleAggregator waveformAggregator;
        /// <summary>
        /// Every 256-byte block's left and right peak, interleaved; assigned on the UI thread when
        /// a generation run ends.
        /// </summary>
        float[] fullLevelData;
        float[] waveformData;
        /// <summary>
        /// Length of the compressed waveform array; 0 makes GenerateWaveformData and the completion
        /// handler skip generation.
        /// </summary>
        int waveformCompressedPointCount;
        /// <summary>
        /// Path recorded when a new request arrives while the worker is busy; the completion
        /// handler restarts with it.
        /// </summary>
        string pendingWaveformPath;
        Stopwatch playerIssueNotificationLimiter;
        int playerIssues;
        bool playerIssueMessageBoxShown;
        float oldVolume;
        string name;
        IWavePlayer device;
        LoopStream loopStream;
        /// <summary>
        /// Looping state kept across Load, so a newly opened stream inherits it.
        /// </summary>
        bool lastLoopPlayerFlag;
        /// <summary>
        /// Starts at full volume and is applied to every new stream in CreateInputStream.
        /// </summary>
        float lastVolume = 1;
        string filename;
        bool inReset;
        bool enableBeatEvent;
        MediaFile mediaFile;
        double oldRepeatStart;
        double oldRepeatEnd;
        string currentPositionAsString;
        int fps;
        bool flipFlop = false;

        #region Spectrum Player
        /// <summary>
        /// Sets the FFT size and waveform resolution from MachinePerformanceLevel, where lower
        /// levels get larger FFTs and more points. An unknown level keeps the current point count,
        /// which is 0 unless set before, so no waveform is generated. A non-null dataSize overrides
        /// the FFT size. The worker handlers are attached on every call.
        /// </summary>
        public void InitializeVisualizationEngine(int? dataSize = null)
        {
            if (waveformCompressedPointCount % 2 == 1)
                waveformCompressedPointCount++;  // Must be an even number for the generated waveform

            switch (Ixnerix.Breezer.Services.ServiceBase.Settings.MachinePerformanceLevel)
            {
                case 0:
                    fftDataSize = (int)FFTDataSize.FFT8192;
                    waveformCompressedPointCount = 4000; // twice the visible point in a monitor
                    break;
                case 1:
                    fftDataSize = (int)FFTDataSize.FFT4096;
                    waveformCompressedPointCount = 4000;
                    break;
                case 2:
                    fftDataSize = (int)FFTDataSize.FFT4096;
                    waveformCompressedPointCount = 2000;
                    break;
                case 3:
                    fftDataSize = (int)FFTDataSize.FFT2048;
                    waveformCompressedPointCount = 1000;
                    break;
                case 4:
                    fftDataSize = (int)FFTDataSize.FFT2048;
                    waveformCompressedPointCount = 500;
                    break;
                default:
                    fftDataSize = (int)FFTDataSize.FFT2048;
                    break;
            }

            if (dataSize != null)
                fftDataSize = dataSize.Value;

            waveformGenerateWorker.DoWork += waveformGenerateWorker_DoWork;
            waveformGenerateWorker.RunWorkerCompleted += waveformGenerateWorker_RunWorkerCompleted;
            waveformGenerateWorker.WorkerSupportsCancellation = true;
            spectralAggregator = new SampleAggregator(fftDataSize);
        }

        /// <summary>
        /// The return value tells the visualizer whether playback is live, so it can stop polling
        /// when it is not.
        /// </summary>
        public bool GetFFTData(float[] fftDataBuffer)
        {
            spectralAggregator.GetFFTResults(fftDataBuffer);

            return IsPlaying;
        }

        /// <summary>
        /// Maps a frequency to an FFT bin by scaling against Nyquist over fftDataSize/2 bins.
        /// Example: at 44100 Hz with FFT 2048, 1000 Hz gives 1000/22050*1024 ≈ 46.4, truncated to
        /// 46.
        /// </summary>
        public int GetFFTFrequencyIndex(int frequency)
        {
            double maxFrequency;
            if (loopStream != null)
                maxFrequency = loopStream.WaveFormat.SampleRate / 2.0d;
            else
                maxFrequency = 22050; // Assume a default 44.1 kHz sample rate.

            return (int)((frequency / maxFrequency) * (fftDataSize / 2));
        }
        #endregion

        #region Repeat Range

        /// <summary>
        /// Needs a loaded stream; it raises property changes but not RepeatRangeChanged, unlike the
        /// RepeatStart and RepeatEnd setters.
        /// </summary>
        public void SetRepeatRange(double startTime, double endTime)
        {
            loopStream.SetRepeatRange(startTime, endTime);

            NotifyPropertyChanged("RepeatEnd");
            NotifyPropertyChanged("RepeatStart");
        }

        /// <summary>
        /// Also needs a loaded stream; Load calls it when the keep-range setting is off.
        /// </summary>
        public void ClearRepeatRange()
        {
            loopStream.ClearRepeatRange();

            NotifyPropertyChanged("RepeatEnd");
            NotifyPropertyChanged("RepeatStart");
        }

        #endregion

        #region Waveform Code
        public float[] WaveformData
        {
            get { return waveformData; }
            // Notifies only when the array reference changes; the worker always assigns fresh
            // clones, so each update notifies.
            protected set
            {
                float[] oldWaveform = waveformData;
                waveformData = value;
                if (oldWaveform != waveformData)
                    NotifyPropertyChanged("WaveformData");
            }
        }

        /// <summary>
        /// If a run is in progress, the path is stored and cancellation is requested; the
        /// completion handler starts the new run once the worker is idle.
        /// </summary>
        void GenerateWaveformData(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (waveformGenerateWorker.IsBusy)
            {
                pendingWaveformPath = path;
                waveformGenerateWorker.CancelAsync();
                return;
            }

            if (!waveformGenerateWorker.IsBusy && waveformCompressedPointCount != 0)
            {
                waveformGenerateWorker.RunWorkerAsync(new WaveformGenerationParams(waveformCompressedPointCount, path));
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the context that called RunWorkerAsync; only a cancelled
        /// run leads to a restart with the pending path.
        /// </summary>
        void waveformGenerateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled && !waveformGenerateWorker.IsBusy && waveformCompressedPointCount != 0)
            {
                waveformGenerateWorker.RunWorkerAsync(new WaveformGenerationParams(waveformCompressedPointCount, pendingWaveformPath));
            }
        }

        /// <summary>
        /// Builds the waveform from a second, independent decoder opened on the current filename,
        /// so playback position is untouched. WaveChannel32 raises Sample events with float left
        /// and right values during each Read, and after every 256-byte block the aggregator's peak
        /// levels are collected. Any exception is swallowed, breaking only under a debugger.
        /// </summary>
        void waveformGenerateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            WaveformGenerationParams waveformParams = e.Argument as WaveformGenerationParams;
            WaveChannel32 waveStream = null;
            string extension = Path.GetExtension(filename).ToLower();

            try
            {
                #region Create Stream
                if (extension == ".wav")
                {
                    WaveStream readerStream = new WaveFileReader(filename);
                    if (readerStream.WaveFormat.Encoding != WaveFormatEncoding.Pcm && readerStream.WaveFormat.Encoding != WaveFormatEncoding.IeeeFloat)
                    {
                        readerStream = WaveFormatConversionStream.CreatePcmStream(readerStream);
                        readerStream = new BlockAlignReductionStream(readerStream);
                    }
                    waveStream = new WaveChannel32(readerStream);
                }
                else if (extension == ".mp3")
                {
                    WaveStream readerStream = new Mp3FileReader(filename);
                    waveStream = new WaveChannel32(readerStream);
                }
                else if (extension == ".aif" || extension == ".aiff")
                {
                    var readerStream = new AiffFileReader(filename);
                    waveStream = new WaveChannel32(readerStream);
                }
                else if (extension == ".flac")
                {
                    var readerStream = new FLACFileReader(filename);
                    waveStream = new WaveChannel32(readerStream);
                }
                else if (extension == ".rex" || extension == ".rx2" || extension == ".rx1" || extension == ".rcy")
                {
                    var readerStream = new REXFileReader(filename);
                    waveStream = new WaveChannel32(readerStream);
                }
                else
                {
                    Workspace.ShowStatusMessage("Waveform can not decode file");
                    return;
                }
                waveStream.Sample += waveStream_Sample;
                #endregion
                
                int stepSize = 256;
                // Despite its name, this is the number of 256-byte blocks in the whole stream,
                // e.g. 10,240,000 bytes gives 40000 blocks and a doubled value of 80000.
                int pointsPerSecond = (int)((float)waveStream.Length / (float)stepSize);
                int compressedPointsPerSecond = pointsPerSecond * 2; // Double because we have two channels. We get soo much data and need to compress it to a certain compressedPointsPerSecond

                byte[] waveformByteData = new byte[stepSize];
                waveformAggregator = new SampleAggregator(stepSize);

                float maxLeftPointLevel = float.MinValue;
                float maxRightPointLevel = float.MinValue;
                int currentPointIndex = 0;

                var waveformCompressedPoints = new float[waveformParams.Points];
                var waveformData = new List<float>(waveformParams.Points);

                var waveformCompressedPointIndexes = new List<int>(waveformParams.Points);
                // Threshold k is round(doubled * (k+1) / Points). With 80000 and 4000 points that
                // gives 20, 40, …; the loop uses only the first Points/2 thresholds, and the last
                // of those is 40000, which spans the whole file.
                for (float i = 1; i <= waveformParams.Points; ++i)
                    waveformCompressedPointIndexes.Add((int)Math.Round(compressedPointsPerSecond * (i / waveformParams.Points), 0));

                #region Try Generate Waveform Data
                int tempCounter = 0;

                // Each pass closes at most one left/right pair, so Points/2 pairs fill the array;
                // an odd Points would make the last pair write past its end.
                while (currentPointIndex * 2 < waveformParams.Points)
                {

                    // Reads past the end are not stopped here; the loop still runs until every
                    // threshold has been passed.
                    waveStream.Read(waveformByteData, 0, waveformByteData.Length);
                    waveformData.Add(waveformAggregator.LeftMaxVolume);
                    waveformData.Add(waveformAggregator.RightMaxVolume);

                    if (waveformAggregator.LeftMaxVolume > maxLeftPointLevel)
                        maxLeftPointLevel = waveformAggregator.LeftMaxVolume;

                    if (waveformAggregator.RightMaxVolume > maxRightPointLevel)
                        maxRightPointLevel = waveformAggregator.RightMaxVolume;

                    // Peaks accumulate from float.MinValue until the block counter passes the
                    // current threshold; then the pair is stored and both peaks reset.
                    if (tempCounter > waveformCompressedPointIndexes[currentPointIndex])
                    {
                        waveformCompressedPoints[currentPointIndex * 2] = maxLeftPointLevel;
                        waveformCompressedPoints[currentPointIndex * 2 + 1] = maxRightPointLevel;
                        maxLeftPointLevel = float.MinValue;
                        maxRightPointLevel = float.MinValue;
                        currentPointIndex++;
                        // A partial waveform is pushed to the UI only when a point closes on a
                        // counter divisible by 64; the clone keeps later writes out of the
                        // displayed array.
                        if (tempCounter % 64 == 0)
                        {
                            if (Application.Current == null) return;
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                             {
                                 WaveformData = (float[])waveformCompressedPoints.Clone();
                             }));
                        }
                    }
                    // Cancellation is checked after every block; a cancelled run still posts its
                    // partial data below before disposing the stream.
                    if (waveformGenerateWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    tempCounter++;
                }
                // The final arrays are posted together so fullLevelData and WaveformData change in
                // the same UI-thread step.
                float[] finalClonedData = (float[])waveformCompressedPoints.Clone();
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.fullLevelData = waveformData.ToArray();
                    WaveformData = finalClonedData;
                }));

                #endregion

                waveStream.Close();
                waveStream.Dispose();
                waveStream = null;
            }
            catch
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
            }
        }

        /// <summary>
        /// Runs on the worker thread inside waveStream.Read and writes to whichever aggregator the
        /// current run created.
        /// </summary>
        void waveStream_Sample(object sender, SampleEventArgs e)
        {
            waveformAggregator.Add(e.Left, e.Right);
        }

        /// <summary>
        /// Carries the point count and path handed to RunWorkerAsync; DoWork reads the point count
        /// from it.
        /// </summary>
        class WaveformGenerationParams
        {
            public WaveformGenerationParams(int points, string path)
            {
                Points = points;
                Path = path;
            }

            public int Points { get; protected set; }
            public string Path { get; protected set; }
        }
        #endregion
    }
    #endregion
}

using System;

namespace Ixnerix.Breezer.AudioKernel.Pitch
{
    /// <summary>
    /// Player extension that finds the pitch of each played block by autocorrelation and reports
    /// it with its MIDI note.
    /// </summary>
    public class PitchTrackerExtension : PlayerExtension
    {
        private const float MinFrequency = 50f;
        private const float MaxFrequency = 1600f;
        private const float MinLevel = 0.01f;
        private int recordIndex;

        public override string Name
        {
            get { return "PitchTracker"; }
        }

        public event EventHandler<PitchRecord> PitchDetected;

        public override void OnVolumeChanged(float[] buffer)
        {
            var handler = PitchDetected;
            if (handler == null || buffer == null || Player.LoopStream == null) return;
            var format = Player.LoopStream.WaveFormat;
            float pitch = DetectPitch(buffer, format.Channels, format.SampleRate);
            if (pitch <= 0) return;
            handler(this, ToRecord(recordIndex++, pitch));
        }

        /// <summary>
        /// The fundamental frequency of the first channel of the interleaved samples, or 0 when
        /// the block is silent or has no clear period.
        /// </summary>
        public static float DetectPitch(float[] samples, int channels, int sampleRate)
        {
            int length = samples.Length / Math.Max(1, channels);
            var mono = new float[length];
            float level = 0;
            for (int i = 0; i < length; i++)
            {
                mono[i] = samples[i * channels];
                level = Math.Max(level, Math.Abs(mono[i]));
            }
            if (level < MinLevel) return 0;

            int minLag = (int)(sampleRate / MaxFrequency);
            int maxLag = Math.Min(length / 2, (int)(sampleRate / MinFrequency));
            int bestLag = 0;
            double best = 0, energy = 0;
            for (int i = 0; i < length - maxLag; i++)
                energy += mono[i] * mono[i];
            for (int lag = minLag; lag <= maxLag; lag++)
            {
                double sum = 0;
                for (int i = 0; i < length - maxLag; i++)
                    sum += mono[i] * mono[i + lag];
                if (sum > best)
                {
                    best = sum;
                    bestLag = lag;
                }
            }
            if (bestLag == 0 || best < energy * 0.5) return 0;
            return (float)sampleRate / bestLag;
        }

        /// <summary>
        /// The MIDI note nearest to the pitch (A4 = 440 Hz = note 69) and the cents from it.
        /// </summary>
        public static PitchRecord ToRecord(int index, float pitch)
        {
            double note = 69 + 12 * Math.Log(pitch / 440.0, 2);
            int midiNote = (int)Math.Round(note);
            return new PitchRecord
            {
                RecordIndex = index,
                Pitch = pitch,
                MidiNote = midiNote,
                MidiCents = (int)Math.Round((note - midiNote) * 100)
            };
        }
    }
}

// Stand-in for the WPFSoundVisualizationLib renderer, which is not served.
// It holds only the members Breezer calls, and draws plainly: the spectrum analyzer draws nothing,
// the waveform timeline draws the player's waveform points as a line.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFSoundVisualizationLib
{
    /// <summary>A player the controls follow.</summary>
    public interface ISoundPlayer : INotifyPropertyChanged
    {
        bool IsPlaying { get; }
    }

    /// <summary>A player that hands out waveform points (left/right pairs) and its play position.</summary>
    public interface IWaveformPlayer : ISoundPlayer
    {
        float[] WaveformData { get; }
        double Position { get; set; }
        double Duration { get; }
    }

    public enum FFTDataSize
    {
        FFT256 = 256,
        FFT512 = 512,
        FFT1024 = 1024,
        FFT2048 = 2048,
        FFT4096 = 4096,
        FFT8192 = 8192,
        FFT16384 = 16384
    }

    public enum BarHeightScalingStyles
    {
        Decibel,
        Sqrt,
        Linear
    }

    /// <summary>Plain spectrum analyzer: keeps its settings, draws no bars.</summary>
    public class SpectrumAnalyzer : Control
    {
        public FFTDataSize FFTComplexity { get; set; } = FFTDataSize.FFT2048;
        public bool IsFrequencyScaleLinear { get; set; }
        public BarHeightScalingStyles BarHeightScaling { get; set; } = BarHeightScalingStyles.Decibel;

        public void RegisterSoundPlayer(ISoundPlayer soundPlayer)
        {
        }
    }

    /// <summary>Plain waveform timeline: draws the player's waveform points as one line.</summary>
    public class WaveformTimeline : Control
    {
        private IWaveformPlayer player;
        private float[] clearedPoints;

        public void RegisterSoundPlayer(ISoundPlayer soundPlayer)
        {
            if (player != null) player.PropertyChanged -= OnPlayerPropertyChanged;
            player = soundPlayer as IWaveformPlayer;
            if (player != null) player.PropertyChanged += OnPlayerPropertyChanged;
            InvalidateVisual();
        }

        /// <summary>Clears the drawing and keeps the player: its next waveform points are drawn.</summary>
        public void Clear()
        {
            clearedPoints = player == null ? null : player.WaveformData;
            InvalidateVisual();
        }

        private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WaveformData")
                Dispatcher.BeginInvoke(new System.Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            float[] points = player == null ? null : player.WaveformData;
            if (points == null || points == clearedPoints || points.Length < 4 || ActualWidth <= 0) return;
            var pen = new Pen(Foreground ?? Brushes.Black, 1);
            double middle = ActualHeight / 2, step = ActualWidth / (points.Length / 2);
            for (int i = 0; i + 1 < points.Length; i += 2)
            {
                double x = (i / 2) * step;
                drawingContext.DrawLine(pen, new Point(x, middle - points[i] * middle), new Point(x, middle + points[i + 1] * middle));
            }
        }
    }
}

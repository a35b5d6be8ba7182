/*
 * Fills a caller's buffer with FFT data and maps a frequency to its index.
 */
namespace Ixnerix.Breezer.Controls
{
    public interface ISpectrumPlayer
    {
        bool GetFFTData(float[] fftDataBuffer);
        int GetFFTFrequencyIndex(int frequency);
    }
}

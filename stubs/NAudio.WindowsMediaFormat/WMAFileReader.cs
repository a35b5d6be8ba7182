// Stand-in for the WMA reader of NAudio.WindowsMediaFormat (a codec on the Windows Media Format
// runtime, which is not served). It is plain: opening a file throws, so callers take their path
// for a file that can't be decoded.
using System;
using NAudio.Wave;

namespace NAudio.WindowsMediaFormat
{
    public class WMAFileReader : WaveStream
    {
        public WMAFileReader(string fileName)
        {
            throw new NotSupportedException("WMA decoding is not available on this system: " + fileName);
        }

        public override WaveFormat WaveFormat { get { return null; } }
        public override long Length { get { return 0; } }
        public override long Position { get; set; }
        public override int Read(byte[] buffer, int offset, int count) { return 0; }
    }
}

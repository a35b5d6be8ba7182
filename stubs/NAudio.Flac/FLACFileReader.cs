// Stand-in for the FLAC reader (a codec that is not served). It is plain: opening a file throws,
// so callers take their path for a file that can't be decoded.
using System;

namespace NAudio.Wave
{
    public class FLACFileReader : WaveStream
    {
        public FLACFileReader(string fileName)
        {
            throw new NotSupportedException("FLAC decoding is not available on this system: " + fileName);
        }

        public override WaveFormat WaveFormat { get { return null; } }
        public override long Length { get { return 0; } }
        public override long Position { get; set; }
        public override int Read(byte[] buffer, int offset, int count) { return 0; }
    }
}

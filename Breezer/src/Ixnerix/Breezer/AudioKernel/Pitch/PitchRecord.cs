/*
 * Holds one pitch reading: its record index, pitch value, MIDI note and cents.
 */
namespace Ixnerix.Breezer.AudioKernel.Pitch
{
    public struct PitchRecord
    {
        public int RecordIndex { get; set; }
        public float Pitch { get; set; }
        public int MidiNote { get; set; }
        public int MidiCents { get; set; }
    }
}

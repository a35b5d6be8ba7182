namespace Ixnerix.Breezer.AudioKernel.Pitch
{
    /// <summary>
    /// Names of MIDI notes.
    /// </summary>
    public static class PitchDsp
    {
        private static readonly string[] sharpNames = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
        private static readonly string[] flatNames = { "C", "Db", "D", "Eb", "E", "F", "Gb", "G", "Ab", "A", "Bb", "B" };

        /// <summary>
        /// The name of a MIDI note, e.g. 69 is "A" or "A4" with the octave (60 is C4).
        /// </summary>
        public static string GetNoteName(int midiNote, bool useOctave, bool makeFlats)
        {
            int index = ((midiNote % 12) + 12) % 12;
            string name = (makeFlats ? flatNames : sharpNames)[index];
            if (useOctave)
                name += (midiNote / 12 - 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            return name;
        }
    }
}

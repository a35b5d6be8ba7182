/*
 * Lists the kinds of cue point.
 */
namespace Ixnerix.Breezer.Services
{
    public enum CuePointType
    {
        Measure,
        HalfBeat,
        Beat,
        TapPad,
        System,
        Unknown,
        SilenceMark,
        Annotation,
        Track,
        TrackCmd,
        /// <summary>
        /// Aliases: Bar equals Measure (0) and Tap equals TapPad (3).
        /// </summary>
        Bar = Measure,
        Tap = TapPad
    }
}

using System.Windows.Controls;

/// <summary>
/// A layer of the timeline: markers are placed on it by their Canvas.Left, in pixels from the
/// start of the media.
/// </summary>
public class TimelinePanel : Canvas
{
}

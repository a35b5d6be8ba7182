/*
 * Keeps the cue points of one media file in an observable list and converts a cue's sample
 * position to milliseconds using that file's rate. Adding a cue raises the list's
 * collection-change events, while editing a CuePoint's Label, Position, Color or Type raises its
 * PropertyChanged, so bound views see both kinds of change. CuePoint constructors assign fields
 * directly, so constructing one raises no notification.
 */
using System.Collections.ObjectModel;

namespace Ixnerix.Breezer.Services
{
    public class CuePointCollection : PropertyChangeNotifyClass
    {
        private readonly ObservableCollection<CuePoint> points;
        /// <summary>
        /// Read only by GetCuePositionInMilliseconds, for the rate.
        /// </summary>
        private MediaFile media;

        /// <summary>
        /// Exposes the live list, so whoever holds it can also change it directly.
        /// </summary>
        internal ObservableCollection<CuePoint> Points
        {
            get { return points; }
        }

        public int CuePointsCount
        {
            get { return points.Count; }
        }

        public CuePointCollection(MediaFile media)
        {
            this.media = media;
            points = new ObservableCollection<CuePoint>();
        }

        /// <summary>
        /// Cues are appended in call order; duplicates and unsorted positions are kept as given.
        /// </summary>
        public void AddCuePoint(int position, string label)
        {
            points.Add(new CuePoint(position, label));
        }

        public void AddCuePoint(int position, string label, string color)
        {
            points.Add(new CuePoint(position, label, color));
        }

        public void AddCuePoint(int position, string label, string category, CuePointType type)
        {
            points.Add(new CuePoint(position, label, category, type));
        }

        /// <summary>
        /// With a rate of 48 samples per millisecond, Position 96000 gives 2000, and 96030 also
        /// gives 2000 because the int cast drops the fraction.
        /// </summary>
        public int GetCuePositionInMilliseconds(CuePoint point)
        {
            return (int) (point.Position/media.SamplesPerMillisecond);
        }
     }

    public class CuePoint : PropertyChangeNotifyClass
    {
        private string label;
        private int position;
        private string color;
        /// <summary>
        /// Stays Unknown unless the four-argument constructor or the Type setter changes it.
        /// </summary>
        private CuePointType type = CuePointType.Unknown;

        public string Label
        {
            get { return label; }
            set
            {
                label = value;
                this.NotifyPropertyChanged("Label");
            }
        }

        public int Position
        {
            get { return position; }
            set
            {
                position = value;
                this.NotifyPropertyChanged("Position");
            }
        }

        public string Color
        {
            get { return color; }
            set
            {
                color = value;
                this.NotifyPropertyChanged("Color");
            }
        }
            
        /// <summary>
        /// Color is left null here; only the three-argument overload sets it.
        /// </summary>
        public CuePoint(int position, string label)
        {
            this.label = label;
            this.position = position;
        }

        public CuePoint(int position, string label, string color):this(position, label)
        {
            this.color = color;
        }

        /// <summary>
        /// category is the tap pad's group name ("Track", "Tap", "Start"), not a colour, so Color
        /// stays null and the marker takes the timeline's default colour.
        /// </summary>
        public CuePoint(int position, string label, string category, CuePointType type):this(position, label)
        {
            this.type = type;
        }

        public CuePointType Type
        {
            get { return type; }
            set
            {
                type = value;
                this.NotifyPropertyChanged("Type");
            }
        }
    }
}

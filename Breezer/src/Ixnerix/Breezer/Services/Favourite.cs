/*
 * A file-system item kept as a favourite, with a display brush that defaults to PeachPuff; the
 * constructors chain so that (path, name) sets Name and then Path on top of the base defaults.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace Ixnerix.Breezer.Services
{
    [Serializable]
    public class Favourite : FileSystemItem
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Favourite), new UIPropertyMetadata(Brushes.PeachPuff));

        #region Properties

        /// <summary>
        /// Declares a new Color rather than overriding the base's virtual one, so reading Color
        /// through a FileSystemItem reference returns the base's black brush instead.
        /// </summary>
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        #endregion

        #region ctor

        public Favourite() : base() 
        {
        }

        public Favourite(string name) : this()
        {
            Name = name;
        }

        public Favourite(string path, string name) : this(name)
        {
            Path = path;
        }

        #endregion
    }
}

/*
 * Shows a docking grip whose arrow glyph and shadow direction follow Side, and raises
 * DockRequested when the arrow is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixnerix.Breezer.Controls
{
    public partial class DockingGrip : UserControl
    {
        #region Dependecy properties

        /// <summary>
        /// Side is stored in the dependency property registered as "Orientation", and it is Left
        /// until something sets it.
        /// </summary>
        public Side Side
        {
            get { return (Side)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty =
                DependencyProperty.Register("Orientation", typeof(Side), typeof(DockingGrip),
                new UIPropertyMetadata(Side.Left));

        public bool Highlight
        {
            get { return (bool)GetValue(HighlightProperty); }
            set { SetValue(HighlightProperty, value); }
        }

        public static readonly DependencyProperty HighlightProperty =
                DependencyProperty.Register("Highlight", typeof(bool), typeof(DockingGrip),
                new UIPropertyMetadata(false));

        #endregion

        #region Events

        public event EventHandler DockRequested;
        #endregion

        #region Methods

        public DockingGrip()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Side is read only here, on Loaded, so it must be set beforehand; any value other
            // than Left gets the second glyph.
            arrow.Text = Side == Side.Left ? ((char)0xE23f).ToString() : ((char)0xE240).ToString();

            TransformGroup group = new TransformGroup();
            // Left keeps an empty transform group, while Right mirrors the shadow horizontally:
            // the scale of -1 maps x = 10 to x = -10.
            if (Side == Side.Right)
            {
                group.Children.Add(new ScaleTransform(-1, 1));
            }
            shadow.RenderTransform = group;
        }

        private void arrow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Fires on mouse-up of any button, with this grip as sender; with no subscribers
            // nothing happens.
            if (DockRequested != null)
                DockRequested(this, new EventArgs());
        }

        #endregion
    }
}

/*
 * Base control that holds a media item in a dependency property and calls an overridable refresh
 * hook when that item changes and once on first load. If a subclass turns on the wait flag,
 * changing to an item that is not yet loaded blocks the UI thread first. It checks the item's
 * Loaded flag every 250 ms while pumping events, for at most 100 checks (about 25 seconds).
 */
using System.Windows.Controls;
using Ixnerix.Breezer;
using Ixnerix.Breezer.Services;
using System.Windows;

namespace App
{
    public class MediaPanel : UserControl
    {
        #region Constructors

        public MediaPanel()
        {
            Loaded += OnLoaded;
        }
       
        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty MediaProperty = DependencyProperty.Register(StringTable.dz(-1674181859), typeof(MediaFile),
                                                                                       typeof(MediaPanel), new UIPropertyMetadata(null, OnMediaChanged));

        private static void OnMediaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gItem = (MediaPanel) d;

            if (gItem.waitForLoad == true)
            {
                
                if (e.NewValue != null && !((MediaFile)e.NewValue).Loaded)
                {
                    for (var counter = 0; counter < 100 && !((MediaFile)e.NewValue).Loaded; counter++)
                    {
					    System.Threading.Thread.Sleep(250);
					    
					    // Pumping events lets queued UI work run while the thread is held here.
					    SharedMethods.DoEvents();
                    }
                }                
            }

            // Runs even after the wait gives up, so overrides must cope with an item that is still
            // not loaded.
            gItem.RefreshMedia();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Does nothing by default; overrides read Media, which may be null.
        /// </summary>
        protected virtual void RefreshMedia() { }

        #endregion

        #region Public Properties

        public bool GetWaitForLoad()
        {
            return waitForLoad;
        }

        protected void SetWaitForLoad(bool d)
        {
            waitForLoad = d;
        }

        public Context GetContext() {
            return ServiceLocator.GetContext();
        }

        public MediaFile Media
        {
            get { return (MediaFile) GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        #endregion

        private bool waitForLoad;

        #region Event Handlers

        private void OnLoaded(object d, RoutedEventArgs e)
        {
            // Detached so this handler refreshes only once; later refreshes come from media
            // changes.
            Loaded -= OnLoaded;
                       
            RefreshMedia();
        }

        #endregion
    }
}

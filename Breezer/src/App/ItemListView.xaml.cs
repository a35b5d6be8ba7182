/*
 * Backs a list of tags taken from the shared context's CurrentTags collection, with command
 * handlers that act on the context's current tag or on the list's selected tag. Every handler
 * reaches its services through ServiceLocator on each call rather than holding references. Event
 * wiring happens once, on the first non-design Loaded, and from then on each change to the tag
 * collection refreshes the empty-list message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Ink;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Services;
using Ixnerix.Breezer.Widgets;
using Ixnerix.Solvorix.Core;
using Ixnerix.Shared.Properties;
using Ixnerix.Shared;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Taskbar;
using System.Windows.Media.Animation;

namespace App
{
    public sealed partial class ItemListView : UserControl
    {
        public ItemListView()
        {
            InitializeComponent();
        }

        public Tag SelectedTag
        {
            get
            {
                // Returns null before the list box exists, so CanExecute checks can run safely
                // during initialisation.
                if (tagListBox == null)
                    return null;
                return tagListBox.SelectedItem as Tag;
            }
        }

        /// <summary>
        /// Lazy expression which will return an IEnumerable of all TagRows in the tag list
        /// </summary>
        private IEnumerable<TagRow> TagRows
        {
            get
            {
                // Each item is cast with "as", so an entry that is not a TagRow yields null
                // instead of throwing.
                foreach (var v in ((System.Collections.IEnumerable)tagListBox.Items))
                    yield return v as TagRow;
            }
        }

        public ObservableCollection<Tag> Tags
        {
            // Each access asks the locator again, so the collection returned can differ between
            // calls.
            get { return ServiceLocator.GetContext().CurrentTags; }
        }

        private TagService GetTagService()
        {
            return ServiceLocator.GetTagService();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerDetector.IsDesignMode)
                return;

            // Unsubscribing before wiring keeps handlers from being attached twice when Loaded
            // fires again.
            Loaded -= OnLoaded;
            WireEvents();
        }

        private void WireEvents()
        {
            // The handler is attached to the collection instance returned at this moment.
            Tags.CollectionChanged += OnTagsChanged;
            tagListBox.MouseEnter += OnListMouseEnter;
        }

        private void OnListMouseEnter(object sender, MouseEventArgs e)
        {
            // Focusing on hover means keyboard input and routed commands go through the list
            // without a click first.
            tagListBox.Focus();
        }

        private void OnTagsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateEmptyMessage();
        }

        private void OnOpenDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WidgetDialog dialog = ServiceLocator.GetUIService().GetWidgetInstance<WidgetDialog>();
            ((Window)dialog).ShowDialog();
        }

        private void OnHasTagsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Returning early leaves CanExecute at its default of false.
            if (DesignerDetector.IsDesignMode)
                return;

            try
            {
                // Any failure while looking up the context or its tags disables the command
                // instead of propagating.
                e.CanExecute = ServiceLocator.GetContext().CurrentTags.Count > 0;
            }
            catch
            {
                e.CanExecute = false;
            }
        }

        private void OnHasCurrentTagCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = ServiceLocator.GetContext().CurrentTag != null;
            }
            catch
            {
                e.CanExecute = false;
            }
        }

        private void OnHasSelectedTagCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedTag != null;
        }

        private void OnShowPropertiesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceLocator.GetTagService().ShowTagProperties(ServiceLocator.GetContext().CurrentTag);
        }

        private void OnDeleteTagExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The second argument is true only when the parameter equals this table string; a null
            // parameter compares false, and any other non-string value would fail the cast.
            GetTagService().DeleteTag(ServiceLocator.GetContext().CurrentTag, (string)e.Parameter == StringTable.dz(-1674175589));
        }

        private void OnAddToLibraryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Convert.ToString accepts any parameter type, so a matching string form calls the
            // service with null instead of the current tag.
            if (Convert.ToString(e.Parameter) == StringTable.dz(-1674175475))
            {
                ServiceLocator.GetTagService().AddTagToLibrary(null);
                return;
            }

            ServiceLocator.GetTagService().AddTagToLibrary(ServiceLocator.GetContext().CurrentTag);
        }

        private void OnOpenDatabaseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Ixnerix.Breezer.SharedMethods.OpenDatabaseTools();
            }
            catch (Exception ex)
            {
                // Failures are reported in an error box instead of escaping the command handler.
                ServiceLocator.GetUIService().ShowErrorBox(StringTable.dz(-1674175440), ex);
            }
        }

        private void OnRemoveFromFilterExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().RemoveTagFromFilter(SelectedTag);
        }

        private void OnClearFilterExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceLocator.GetSearchService().ClearTagFilter(true);
        }

        private void UpdateEmptyMessage()
        {
            // This runs only from OnTagsChanged, so until the first change the message keeps its
            // initial visibility.
            emptyMessageText.Visibility = Tags.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

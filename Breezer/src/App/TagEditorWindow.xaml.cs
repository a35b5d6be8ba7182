/*
 * Dialog for editing one Tag, which the caller assigns to SelectedTag before showing the window.
 * The property setter records the tag's current parent and whether it is persisted, and adjusts
 * buttons, radio state, focus and title to match. Control handlers are attached once, on the first
 * Loaded. After that, colour edits go straight onto the tag, while parent changes and deletion go
 * through TagService.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Ixnerix.Breezer.AudioKernel;
using Ixnerix.Breezer.Services;
using Ixnerix.Breezer.Widgets;
using Ixnerix.Shared;

namespace App
{
    public sealed partial class TagEditorWindow : WidgetWindow
    {
        /// <summary>
        /// Holds the parent the tag had when it was selected, so unchecking the top-level option
        /// can put the tag back there.
        /// </summary>
        public static readonly DependencyProperty OriginalParentProperty = DependencyProperty.Register(StringTable.dz(-1674140474), typeof(Tag), typeof(TagEditorWindow), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// The registered callback does nothing, so the setup in the CLR setter runs only when code
        /// assigns SelectedTag directly, not when a binding or SetValue changes the value.
        /// </summary>
        public static readonly DependencyProperty SelectedTagProperty = DependencyProperty.Register(StringTable.dz(-1674175810), typeof(Tag), typeof(TagEditorWindow), new UIPropertyMetadata(null, OnSelectedTagChanged));

        private bool isNewTag;
        private bool isDeleted;

        public TagEditorWindow(AudioPlayer player) : base(player)
        {
            InitializeComponent();
        }

        public Tag OriginalParent
        {
            get { return (Tag)GetValue(OriginalParentProperty); }
            set { SetValue(OriginalParentProperty, value); }
        }

        public Tag SelectedTag
        {
            get { return (Tag)GetValue(SelectedTagProperty); }
            set
            {
                SetValue(SelectedTagProperty, value);
                if (value == null)
                    return;

                OriginalParent = value.Parent;
                // A tag counts as new when it has not been persisted yet.
                isNewTag = !value.Persisted;
                // Set on every assignment: the editor is one cached widget, shown again for other
                // tags, and Loaded runs only once.
                deleteButton.Visibility = isNewTag ? Visibility.Visible : Visibility.Collapsed;
                newTagButton.Visibility = isNewTag ? Visibility.Visible : Visibility.Collapsed;

                // A tag without a parent gets no parent options. Before the first Loaded the radio
                // handlers are not yet attached, so checking the radio here does not call
                // TagService.
                if (value.Parent == null)
                    parentPanel.Visibility = Visibility.Collapsed;
                else
                    underParentRadio.IsChecked = true;

                nameTextBox.Focus();
                nameTextBox.SelectAll();
                // SelectedTag reads back the value just stored, so the title names the newly
                // assigned tag.
                Title = string.Format(StringTable.dz(-1674140429), SelectedTag.Name);
            }
        }

        private static void OnSelectedTagChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing comes before the design-mode check, so this handler runs at most once.
            // SelectedTag must already be set, since its Name is read here.
            Loaded -= OnLoaded;
            if (DesignerDetector.IsDesignMode)
                return;

            Title = string.Format(StringTable.dz(-1674140429), SelectedTag.Name);
            WireEvents();
            nameTextBox.SelectAll();
            nameTextBox.Focus();
        }

        private void WireEvents()
        {
            closeButton.Click += OnCloseClick;
            randomColorButton.Click += OnRandomColorClick;
            newTagButton.Click += OnNewTagClick;
            deleteButton.Click += OnDeleteClick;
            topLevelRadio.Checked += OnTopLevelChecked;
            topLevelRadio.Unchecked += OnTopLevelUnchecked;
            colorPalette.PreviewMouseLeftButtonUp += OnPaletteMouseUp;
            IsVisibleChanged += OnIsVisibleChanged;
            descriptionTextBox.TextChanged += OnDescriptionTextChanged;
        }

        private void OnDescriptionTextChanged(object sender, TextChangedEventArgs e)
        {
            // The counter shows 800 minus the current length, so 120 characters display 680.
            charactersLeftText.Text = string.Format(StringTable.dz(-1674140438), 800 - descriptionTextBox.Text.Length);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focus is restored each time the window becomes visible, because OnLoaded covers only
            // the first showing.
            if (Visibility != Visibility.Visible)
                return;

            nameTextBox.Focus();
            nameTextBox.SelectAll();
        }

        private void OnPaletteMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that land on a Rectangle swatch count, and the swatch's Fill must be a
            // SolidColorBrush for the cast to work.
            if (e.OriginalSource is Rectangle)
            {
                Rectangle rectangle = (Rectangle)e.OriginalSource;
                SelectedTag.Color = ((SolidColorBrush)rectangle.Fill).Color;
            }
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            ServiceLocator.GetTagService().DeleteTag(SelectedTag, false);
            // The flag is set before Close so that it is already true while the window closes.
            isDeleted = true;
            Close();
        }

        private void OnTopLevelUnchecked(object sender, RoutedEventArgs e)
        {
            // Restores the parent captured when the tag was selected. Checking the option instead
            // moves the tag to the top level with a null parent.
            ServiceLocator.GetTagService().ChangeParent(SelectedTag, OriginalParent, false);
        }

        private void OnTopLevelChecked(object sender, RoutedEventArgs e)
        {
            ServiceLocator.GetTagService().ChangeParent(SelectedTag, null, false);
        }

        private void OnNewTagClick(object sender, RoutedEventArgs e)
        {
            Close();
            TagService tagService = ServiceLocator.GetTagService();
            // The new tag gets a random name and colour under the same parent as the tag being
            // edited.
            Tag tag = tagService.CreateTag(tagService.GetRandomName(), tagService.GetRandomColor(), false, SelectedTag.Parent);
            TagEditorWindow editor = ServiceLocator.GetUIService().GetWidgetInstance<TagEditorWindow>();
            // Assigning before ShowDialog matters, because the setter and OnLoaded both read
            // SelectedTag.
            editor.SelectedTag = tag;
            editor.ShowDialog();
        }

        private void OnRandomColorClick(object sender, RoutedEventArgs e)
        {
            SelectedTag.Color = ServiceLocator.GetTagService().GetRandomColor();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

/*
 * A rename panel that holds an old and a new name as dependency properties and reports OK or
 * Cancel to subscribers through two handler lists. Setting OldName copies it into NewName and
 * selects all text in NameBox. Callers subscribe through the Add and Remove methods, which update
 * the delegate fields with a compare-and-swap loop. The OK and Cancel command handlers invoke a
 * snapshot of whichever list they own, with the panel as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
namespace App
{
    public sealed partial class RenameDialog : UserControl, IComponentConnector
    {
        private EventHandler okHandler;
        private EventHandler cancelHandler;
        public static readonly DependencyProperty NewNameProperty = DependencyProperty.Register("NewName", typeof(string), typeof(RenameDialog), new PropertyMetadata(string.Empty));
        /// <summary>
        /// OldName has a change callback that seeds NewName; NewName has none.
        /// </summary>
        public static readonly DependencyProperty OldNameProperty = DependencyProperty.Register("OldName", typeof(string), typeof(RenameDialog), new PropertyMetadata(string.Empty, OnOldNameChanged));
        public string NewName
        {
            get
            {
                return (string)GetValue(NewNameProperty);
            }
            set
            {
                SetValue(NewNameProperty, value);
            }
        }
        public string OldName
        {
            get
            {
                return (string)GetValue(OldNameProperty);
            }
            set
            {
                SetValue(OldNameProperty, value);
            }
        }
        /// <summary>
        /// WPF calls this only when the value actually changes, so setting the same OldName again
        /// does not overwrite an edited NewName.
        /// </summary>
        public static void OnOldNameChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            ((RenameDialog)d).NewName = (string)e.NewValue;
            ((RenameDialog)d).NameBox.SelectAll();
        }
        /// <summary>
        /// Builds the combined delegate from a snapshot and stores it only if the field still holds
        /// that snapshot; otherwise it retries with the newer value, so concurrent adds don't drop
        /// each other.
        /// </summary>
        public void AddOkHandler(EventHandler d)
        {
            EventHandler eventHandler = okHandler;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, d);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref okHandler, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        /// <summary>
        /// Delegate.Remove drops the last matching occurrence; removing a handler that was never
        /// added leaves the list as it was.
        /// </summary>
        public void RemoveOkHandler(EventHandler d)
        {
            EventHandler eventHandler = okHandler;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, d);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref okHandler, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        /// <summary>
        /// Same compare-and-swap scheme as the OK list, applied to the cancel handlers.
        /// </summary>
        public void AddCancelHandler(EventHandler d)
        {
            EventHandler eventHandler = cancelHandler;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, d);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref cancelHandler, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        /// <summary>
        /// Mirrors RemoveOkHandler for the cancel handlers.
        /// </summary>
        public void RemoveCancelHandler(EventHandler d)
        {
            EventHandler eventHandler = cancelHandler;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, d);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref cancelHandler, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        public RenameDialog()
        {
            InitializeComponent();
        }
        private void OnLoaded(object d, RoutedEventArgs e)
        {
            InitializeDialog();
        }
        private void InitializeDialog()
        {
        }
        private void OnOkExecuted(object d, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Copying the field to a local first means a concurrent removal between the null check
            // and the call can't turn it into a null invocation.
            EventHandler eventHandler = okHandler;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }
        private void OnCancelExecuted(object d, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The same snapshot-then-invoke pattern as OK; with no subscribers, Cancel does
            // nothing.
            EventHandler eventHandler = cancelHandler;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }
    }
}

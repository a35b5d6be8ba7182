/*
 * Turns changes to any property of a dependency object into a plain .NET event. It binds that
 * property one-way to its own Value property, and the property's change callback raises
 * ValueChanged. Callers subscribe to ValueChanged and call Dispose to remove the binding.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Ixnerix.Breezer.Controls
{
    public sealed class PropertyChangeNotifier : DependencyObject, IDisposable
    {
		/// <summary>
		/// Held weakly, so PropertySource returns null once the source has been collected.
		/// </summary>
		private WeakReference _sourceReference;

		public PropertyChangeNotifier(DependencyObject propertySource, PropertyPath property)
		{
			//
			//  Validate parameters
			//
			if (propertySource == null)
			{
                throw new ArgumentNullException("propertySource");
            }

			if (property == null)
			{
                throw new ArgumentNullException("property");
            }

			//
			//  Hold the sources reference
			//
			_sourceReference = new WeakReference(propertySource);

			//
			//  Create and attach the binding
			//
			Binding binding = new Binding();
			binding.Path   = property;
			binding.Mode   = BindingMode.OneWay;
			binding.Source = propertySource;
            
		  // No handler can be subscribed yet, so any change raised while this binding first takes
		  // effect reaches no listener.
		  BindingOperations.SetBinding(this, ValueProperty, binding);
		}
		
		public static readonly DependencyProperty ValueProperty = 
		  DependencyProperty.Register(
                "Value", 
                typeof(object), 
                typeof(PropertyChangeNotifier),
                new FrameworkPropertyMetadata(null, OnValueChanged));

		public DependencyObject PropertySource
        {
			get
            {
				try
                {
					return _sourceReference.IsAlive ? _sourceReference.Target as DependencyObject : null;
				}
				catch
                {
					return null;
				}
			}
		}

	  /// <summary>
	  /// Runs only when Value actually changes, whether from the bound source or a direct set; the
	  /// old and new values are not passed on.
	  /// </summary>
	  private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
			PropertyChangeNotifier notifier = (PropertyChangeNotifier)d;
			if ( notifier.ValueChanged != null )
			  notifier.ValueChanged(notifier, EventArgs.Empty);
	  }

        [Category("Behavior")]
        [Bindable(true)]
        [Description("Returns/sets the value of the property")]
        public object Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

		public event EventHandler ValueChanged;
      
        public void Dispose()
        {
          // Stops tracking the source but leaves ValueChanged subscribers attached.
          BindingOperations.ClearBinding(this, ValueProperty);
        }
    }
}

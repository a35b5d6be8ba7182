/*
 * Converts a bool to Visible or Collapsed and back. An optional boolean parameter inverts the
 * mapping in both directions.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.ComponentModel.Design;

namespace Ixnerix.Breezer.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BooleanToVisiblity : IValueConverter
    {
        public static BooleanToVisiblity Instance = new BooleanToVisiblity();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value throws on this cast.
            bool visibility = (bool)value;
            // Only a boxed bool true inverts; a plain XAML string "True" does not pass the is-bool
            // test.
            if (parameter is bool && (bool)parameter == true)
                visibility = !visibility;

            return visibility ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visibility = (Visibility)value;

            // Hidden counts as not visible, so ConvertBack(Hidden, true) becomes Collapsed, flips
            // to Visible and returns true.
            if (visibility == Visibility.Hidden)
                visibility = Visibility.Collapsed;

            if (parameter is bool && (bool)parameter == true)
            {
                if (visibility == Visibility.Visible)
                    visibility = Visibility.Collapsed;
                else
                    visibility = Visibility.Visible;
            }
            return visibility == Visibility.Visible;
        }
        #endregion
    }
}

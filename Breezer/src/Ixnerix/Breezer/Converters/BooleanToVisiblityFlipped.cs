/*
 * Maps a bool inversely to visibility, true to Collapsed and false to Visible; a boxed bool true
 * parameter cancels the inversion. Binding is one-way only, because ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ixnerix.Breezer.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    public class BooleanToVisiblityFlipped : IValueConverter
    {
        /// <summary>
        /// Shared instance, so XAML can reference the converter statically without declaring a
        /// resource.
        /// </summary>
        public static BooleanToVisiblityFlipped Instance = new BooleanToVisiblityFlipped();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visibility = (bool)value;
            if (parameter is bool && (bool)parameter)
                visibility = !visibility;

            return !visibility ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

}

/*
 * A WPF converter that negates a boolean both ways, so a value converted and converted back comes
 * out unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer.Converters
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class vc_FlipBool : IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public Object ConvertBack(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        #endregion

        /// <summary>
        /// One shared instance, which works because the converter keeps no state.
        /// </summary>
        public static vc_FlipBool Instance = new vc_FlipBool();
    }
}

using System.ComponentModel;
using System.Windows;

namespace Ixnerix.Shared
{
    /// <summary>
    /// Tells whether the code runs inside a XAML designer rather than in the program.
    /// </summary>
    public static class DesignerDetector
    {
        private static bool? isDesignMode;

        /// <summary>
        /// True when the WPF designer hosts the control. Computed once.
        /// </summary>
        public static bool IsDesignMode
        {
            get
            {
                if (!isDesignMode.HasValue)
                {
                    isDesignMode = (bool)DesignerProperties.IsInDesignModeProperty
                        .GetMetadata(typeof(DependencyObject)).DefaultValue;
                }

                return isDesignMode.Value;
            }
        }
    }
}

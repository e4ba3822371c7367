/*
 * Maps a boolean binding value to a WPF Visibility and back, with an optional "Invert" string
 * parameter that flips the logic in both directions. A false result becomes Collapsed or Hidden
 * depending on CollapseWhenFalse.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace teldeRa.AttachmentManager.Views.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a value indicating whether to collapse the visibility when false.
        /// </summary>
        public bool CollapseWhenFalse { get; set; } = true;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool valueAsBool = false;

            // Input that is not a bool, including null, is treated as false, so by default it
            // yields Collapsed.
            if (value is bool)
            {
                valueAsBool = (bool)value;
            }

            // The parameter match ignores case, so "invert" and "INVERT" also flip the value; any
            // other parameter is ignored.
            if (parameter is string parameterString &&
                parameterString.Equals("Invert", StringComparison.OrdinalIgnoreCase))
            {
                valueAsBool = !valueAsBool;
            }

            // Example: true with "Invert" becomes false, which gives Collapsed, or Hidden when
            // CollapseWhenFalse is false.
            return valueAsBool ? Visibility.Visible : this.CollapseWhenFalse ? Visibility.Collapsed : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility visibilityValue)
            {
                // Collapsed and Hidden both map back to false, so a round trip does not keep which
                // of the two was used.
                var booleanValue = visibilityValue == Visibility.Visible;

                if (parameter is string parameterString &&
                    parameterString.Equals("Invert", StringComparison.OrdinalIgnoreCase))
                {
                    booleanValue = !booleanValue;
                }

                return booleanValue;
            }
            else
            {
                // UnsetValue tells the binding that no value could be produced for input that is
                // not a Visibility.
                return DependencyProperty.UnsetValue;
            }
        }
    }
}

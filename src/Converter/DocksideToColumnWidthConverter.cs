using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Converter
{
    /// <summary>
    /// Selects a column width from a dock state; both tab states map to TabValue and every other
    /// state to NonTabValue.
    /// </summary>
    public class DocksideToColumnWidthConverter : IValueConverter
    {
        public GridLength NonTabValue { get; set; }

        public GridLength TabValue { get; set; }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            DockStates curApState;
            // The value's string form is parsed, so an enum value and its name both work. An
            // unparsable value leaves the width unchanged through DoNothing.
            if (Enum.TryParse(value.ToString(), out curApState))
            {
                switch (curApState)
                {
                    case DockStates.TabOut:
                    case DockStates.TabIn:
                        return TabValue;

                    default:
                        return NonTabValue;
                }
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}

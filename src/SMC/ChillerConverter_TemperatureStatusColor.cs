/*
 * WPF value converter that colors a temperature status for display: light green for OK, yellow for
 * either warning, red for either error and white for anything else. It converts in one direction
 * only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace AuroraChiller.SMC
{
    class ChillerConverter_TemperatureStatusColor : IValueConverter
    {
        /// <summary>
        /// Brushes are created once per converter, and the same instances are returned on every
        /// call.
        /// </summary>
        private readonly SolidColorBrush _LightGreen = new SolidColorBrush(Colors.LightGreen);
        private readonly SolidColorBrush _Yellow = new SolidColorBrush(Colors.Yellow);
        private readonly SolidColorBrush _Red = new SolidColorBrush(Colors.Red);
        private readonly SolidColorBrush _White = new SolidColorBrush(Colors.White);
        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not an eTemperatureStatus, including null, skip every check and get
            // white.
            if (value is eTemperatureStatus)
            {
                if ((eTemperatureStatus)value == eTemperatureStatus.OK)
                {
                    return _LightGreen;
                }
                else if ((eTemperatureStatus)value == eTemperatureStatus.WARNING_HIGH || (eTemperatureStatus)value == eTemperatureStatus.WARNING_LOW)
                {
                    return _Yellow;
                }
                else if ((eTemperatureStatus)value == eTemperatureStatus.ERROR_HIGH || (eTemperatureStatus)value == eTemperatureStatus.ERROR_LOW)
                {
                    return _Red;
                }
            }

            return _White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting a color back into a status is not supported.
            throw new NotSupportedException();
        }
    }
}

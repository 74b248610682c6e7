/*
 * Formats a speed given in knots as metric text for one-way WPF bindings. It shows km/h when the
 * converted value exceeds 1 km/h, and m/s below that. Static helpers convert between knots, m/s
 * and km/h. Virtual label methods let a subclass change the unit text without touching the
 * formatting.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace PassTrackPlugin.Convertors
{
    [ValueConversion(typeof(double), typeof(string))]
    public class SpeedConverter : IValueConverter
    {
        /// <summary>
        /// 1.94384449244 is the number of knots in one meter per second, shared with MsToKnots.
        /// </summary>
        public static double KnotsToMs(double speedKnots)
        {
            return speedKnots / 1.94384449244;
        }

        public static double KnotsToKmh(double speedKnots)
        {
            return speedKnots * 1.852;
        }

        public static double KnotsToMh(double speedKnots)
        {
            return speedKnots * 1852;
        }

        public static double MsToKnots(double speedMs)
        {
            return speedMs * 1.94384449244;
        }
        #region IValueConverter Members
        private string FormatMetricSpeed(double Speed)
        {
            string res = "";
            // For example, 10 knots gives 18.52 km/h, formatted as "18.5 km/h".
            double SpeedKmH = KnotsToKmh(Speed);

            if (SpeedKmH>1)
            {
                res = Double.IsNaN(Speed) ? "-" : string.Format("{0:F1} {1}", SpeedKmH, GetKPH());
            }
            else
            {
                // Divides by 3.6 to get m/s: 0.5 knots gives 0.926 km/h, then 0.257, shown as "0.3
                // m/s".
                double  SpeedMpS = (SpeedKmH*1000) / 3600;
                // NaN fails the > 1 test and lands in this branch, where it is shown as "-".
                res = Double.IsNaN(Speed) ? "-" : string.Format("{0:F1} {1}",SpeedMpS,GetMPS());
            }
            


            return res;
        }

        private string FormatNautilSpeed(double Speed)
        {
            return Double.IsNaN(Speed) ? "-" : string.Format("{0:F1} {1}", Speed, GetKnots());
        }

        /// <summary>
        /// Overridable so derived converters can supply other unit labels.
        /// </summary>
        protected virtual string GetKnots()
        {
            return "kt"; // speed as nm/h
        }
        protected virtual string GetKPH()
        {
            return "km/h";
        }
        protected virtual string GetMPS()
        {
            return "m/s";
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) { return "-"; }

            Double eValue = System.Convert.ToDouble(value);
            String eResult = "";

            // No necessity to work with other units
            eResult = FormatMetricSpeed(eValue);

            return eResult;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Text cannot be parsed back into a speed, so bindings using this converter must be
            // one-way.
            throw new NotSupportedException();
        }
        #endregion
    }
}

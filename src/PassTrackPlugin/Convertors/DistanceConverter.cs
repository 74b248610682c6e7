/*
 * Turns a distance in meters into display text for WPF bindings, and parses typed text with a unit
 * suffix back into meters. Convert formats only through the metric path, switching to kilometres
 * above 1000 m. ConvertBack recognises the suffixes n, km and m and scales by 1852 or 1000
 * accordingly. Static helpers expose the conversion factors and the raw unit labels that the
 * formatter and parser share.
 */
using GisCore.Extensions.StringExtension;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PassTrackPlugin.Convertors
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DistanceConverter : IValueConverter
    {
        private const double METER_TO_INCH = 39.3700787;
        /// <summary>
        /// 1852 is the length of a nautical mile in meters, so the Miles helpers and the "n" unit
        /// all work in nautical miles.
        /// </summary>
        private const double MILE_TO_METER = 1852;

        public static double MetersToMiles(double dist)
        {
            return dist / MILE_TO_METER;
        }
        public static double MilesToMeters(double dist)
        {
            return dist * MILE_TO_METER;
        }

        /// <summary>
        /// Meters to inch
        /// </summary>
        public static double MetersToInch(double dist)
        {
            return dist * METER_TO_INCH;
        }
        /// <summary>
        /// Vrací raw text pro jednotku délky
        /// </summary>
        public static string LocalizedUnitNameMeters()
        {
            return "m";
        }
        /// <summary>
        /// Vrací raw text pro jednotku délky
        /// </summary>
        public static string LocalizedUnitNameNauticalMiles()
        {
            return "n";
        }
        /// <summary>
        /// Formátuje metrickou délku
        /// </summary>
        private string FormatMetricDistance(double dist)
        {
            // NaN gets the same "-" placeholder that Convert returns for null.
            if (Double.IsNaN(dist))
            {
                return "-";
            }
            string Res;
            // Strictly greater, so 1000 stays "1000 m" while 1500 becomes "1.5 km"; string.Format
            // without a provider uses the current thread culture for the decimal separator.
            if (dist > 1000)
            {
                Res = string.Format("{0:0.#} {1}", dist / 1000, "km");
            }
            else
            {
                Res = string.Format("{0:0.#} {1}", dist, LocalizedUnitNameMeters());
            }
            return Res;
        }
        /// <summary>
        /// Formátuje nautickou délku
        /// </summary>
        private string FormatNautilDistance(double dist)
        {
            if (Double.IsNaN(dist))
            {
                return "-";
            }
            string Res;
            double NautilMiles = MetersToMiles(dist);
            string Formater;
            // Fewer decimals as the value grows: 3704 m gives 2 nautical miles, shown as "2 n",
            // and 37040 m gives "20 n".
            if (NautilMiles > 1000)
            {
                Formater = "{0:0} {1}";
            }
            else if (NautilMiles > 10)
            {
                Formater = "{0:0.#} {1}";
            }
            else
            {
                Formater = "{0:0.##} {1}";
            }
            Res = string.Format(Formater, NautilMiles, LocalizedUnitNameNauticalMiles());
            return Res;
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) { return "-"; }

            // The culture argument is ignored here and in the formatting.
            Double eValue = System.Convert.ToDouble(value);
            String eResult = "";

            // No necessity to work with other units
            eResult = FormatMetricDistance(eValue);

            return eResult;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string UnitText;

            if (value == null)  return Double.NaN;
            
            // ParseDistance supplies the number and hands back any unit suffix through UnitText.
            double Distance = System.Convert.ToString(value).ParseDistance(out UnitText);
            
            DistanceUnits DistUnit = DistanceUnits.Meters;
            
            // A null or unrecognised suffix leaves the default of meters, so the number is
            // returned unscaled.
            if (UnitText != null)
            {
                if (UnitText.Equals("n", StringComparison.InvariantCultureIgnoreCase))
                {
                    DistUnit = DistanceUnits.NauticalMiles;
                }
                else if (UnitText.Equals("km", StringComparison.InvariantCultureIgnoreCase))
                {
                    DistUnit = DistanceUnits.Kilometers;
                }
                else if (UnitText.Equals("m", StringComparison.InvariantCultureIgnoreCase))
                {
                    DistUnit = DistanceUnits.Meters;
                }
            }

            switch (DistUnit)
            {

                case DistanceUnits.NauticalMiles:
                    // For example, "2 n" returns 3704, and "2 km" returns 2000 in the next case.
                    return MilesToMeters(Distance);
                case DistanceUnits.Kilometers:
                    return Distance * 1000.0;
                case DistanceUnits.Meters:
                default:
                    break;
            }

            return Distance;
        }
        #endregion
    }


}

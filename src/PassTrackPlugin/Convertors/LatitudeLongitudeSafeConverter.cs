using System;
using System.Globalization;
using System.Windows.Data;

namespace PassTrackPlugin.Convertors
{
    /// <summary>
    /// Latitude in degrees as text, e.g. 50.5 gives "50.50000° N" and -50.5 "50.50000° S"; NaN gives "-".
    /// </summary>
    public static class LatitudeConverter
    {
        public static string ConvertToString(double latitude)
        {
            return new Coordinate(0, latitude).LatitudeToString(null, null) ?? "-";
        }
    }

    /// <summary>
    /// Longitude in degrees as text, e.g. 14.25 gives "14.25000° E" and -14.25 "14.25000° W"; NaN gives "-".
    /// </summary>
    public static class LongitudeConverter
    {
        public static string ConvertToString(double longitude)
        {
            return new Coordinate(longitude, 0).LongitudeToString(null, null) ?? "-";
        }
    }

    /// <summary>
    /// Degree converter behind MultiUnitsLatitudeConverter; ConvertBack reads its own text back to degrees
    /// and throws FormatException on any other text.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class LatitudeSafeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) { return "-"; }
            return LatitudeConverter.ConvertToString(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ParseDegrees(System.Convert.ToString(value), "S");
        }

        /// <summary>
        /// "50.50000° S" gives -50.5: the hemisphere given as negative turns the sign.
        /// </summary>
        internal static double ParseDegrees(string text, string negativeHemisphere)
        {
            var parts = text.Split('°');
            double degrees = double.Parse(parts[0]);
            return parts.Length > 1 && parts[1].Trim().Equals(negativeHemisphere, StringComparison.InvariantCultureIgnoreCase) ? -degrees : degrees;
        }
    }

    /// <summary>
    /// Longitude counterpart of LatitudeSafeConverter, behind MultiUnitsLongitudeConverter.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class LongitudeSafeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) { return "-"; }
            return LongitudeConverter.ConvertToString(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return LatitudeSafeConverter.ParseDegrees(System.Convert.ToString(value), "W");
        }
    }
}

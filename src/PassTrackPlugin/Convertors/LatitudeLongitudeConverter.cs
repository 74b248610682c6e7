using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using GisCore.Extensions.StringExtension;

namespace PassTrackPlugin.Convertors
{
    /// <summary>
    /// Latitude converter that passes metre values through as plain numbers and hands degree values
    /// to LatitudeSafeConverter.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class MultiUnitsLatitudeConverter : IValueConverter
    {
        public CoordinateUnits Units
        {
            get { return _units; }
            set { _units = value; }
        }

        /// <summary>
        /// Converts a value from Double to String
        /// </summary>
        /// <param name="value">The value from binding</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any unit other than Meters, including the default Degrees, goes to the base
            // converter.
            switch (_units)
            {
                case CoordinateUnits.Meters:
                    // In meters are coordinates returned as double so no
                    // work has to be done
                    return System.Convert.ToString(value);
                default:
                    return baseConverter.Convert(value, targetType, parameter, culture);
            }
        }

        /// <summary>
        /// Converts a value from String to Double
        /// </summary>
        /// <param name="value">The value from binding</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                switch (_units)
                {
                    case CoordinateUnits.Meters:
                        // In meters are coordinates returned as double so no
                        // work has to be done
                        return System.Convert.ToDouble(value);
                    default:
                        return baseConverter.ConvertBack(value, targetType, parameter, culture);
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Degrees is the default until Units is set, for example from XAML.
        /// </summary>
        private CoordinateUnits _units = CoordinateUnits.Degrees;
        private IValueConverter baseConverter = new LatitudeSafeConverter();

    }

    /// <summary>
    /// Longitude counterpart of MultiUnitsLatitudeConverter; behaves the same but uses
    /// LongitudeSafeConverter.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class MultiUnitsLongitudeConverter : IValueConverter
    {
        public CoordinateUnits Units
        {
            get { return _units; }
            set { _units = value; }
        }

        /// <summary>
        /// Converts a value from Double to String
        /// </summary>
        /// <param name="value">The value from binding</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (_units)
            {
                case CoordinateUnits.Meters:
                    // In meters are coordinates returned as double so no
                    // work has to be done
                    return System.Convert.ToString(value);
                default:
                    return baseConverter.Convert(value, targetType, parameter, culture);
            }
        }

        /// <summary>
        /// Converts a value from String to Double
        /// </summary>
        /// <param name="value">The value from binding</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                switch (_units)
                {
                    case CoordinateUnits.Meters:
                        // In meters are coordinates returned as double so no
                        // work has to be done
                        return System.Convert.ToDouble(value);
                    default:
                        return baseConverter.ConvertBack(value, targetType, parameter, culture);
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private CoordinateUnits _units = CoordinateUnits.Degrees;
        private IValueConverter baseConverter = new LongitudeSafeConverter();

    }

}

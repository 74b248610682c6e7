/*
 * Checks the degree and course texts of the three static converters against exact expected
 * strings: each theory pairs one value with the text it must give, for both hemispheres or for a
 * missing course.
 */
using System.Globalization;
using PassTrackPlugin.Convertors;
using Xunit;

namespace PassTrackPlugin.Tests
{
    /// <summary>
    /// The texts of the map's info window for a clicked track point.
    /// </summary>
    public class ConvertorTests
    {
        public ConvertorTests()
        {
            // xUnit builds a new instance for each test, so every case formats under the invariant
            // culture whatever the machine's setting.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Theory]
        [InlineData(50.5, "50.50000° N")]
        [InlineData(-50.5, "50.50000° S")]
        public void LatitudeConverter_WritesDegreesAndHemisphere(double latitude, string expected)
        {
            Assert.Equal(expected, LatitudeConverter.ConvertToString(latitude));
        }

        [Theory]
        [InlineData(14.25, "14.25000° E")]
        [InlineData(-14.25, "14.25000° W")]
        public void LongitudeConverter_WritesDegreesAndHemisphere(double longitude, string expected)
        {
            Assert.Equal(expected, LongitudeConverter.ConvertToString(longitude));
        }

        [Theory]
        [InlineData(45.0, "045°")]
        [InlineData(double.NaN, "-")]
        public void CourseConverter_WritesDegreesOrDashWithoutCourse(double course, string expected)
        {
            // 45.0 goes through the 000 pattern and comes out padded to three digits.
            Assert.Equal(expected, CourseConverter.ConvertToString(course));
        }
    }
}

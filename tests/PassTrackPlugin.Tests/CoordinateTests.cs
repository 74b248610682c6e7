/*
 * Checks Coordinate's distance and its latitude and longitude texts: one degree of latitude along
 * a meridian, the minute-based formats, the west hemisphere, an unknown format and a NaN
 * component.
 */
using System;
using System.Globalization;
using Xunit;

namespace PassTrackPlugin.Tests
{
    public class CoordinateTests
    {
        public CoordinateTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void Distance_OneDegreeOfLatitude_Is111120Metres()
        {
            var distance = new Coordinate(14.0, 50.0).Distance(new Coordinate(14.0, 51.0));

            // 111120 metres is 60 nautical miles of 1852 m each; the comparison holds to six
            // decimal places.
            Assert.Equal(111120.0, distance, 6);
        }

        [Theory]
        [InlineData("dm", "50° 30.7500' N")]
        [InlineData("DMS", "50° 30' 45.00\" N")]
        public void LatitudeToString_WritesEachFormat(string format, string expected)
        {
            // 50.5125° is 50° and 0.5125 × 60 = 30.75', and 0.75' is 45.00"; "dm", "DMS" and "DM"
            // show the format letters match in either case.
            Assert.Equal(expected, new Coordinate(-14.25, 50.5125).LatitudeToString(format, null));
        }

        [Fact]
        public void LongitudeToString_WestOfGreenwich_WritesW()
        {
            Assert.Equal("14° 15.0000' W", new Coordinate(-14.25, 50.5125).LongitudeToString("DM", null));
        }

        [Fact]
        public void LatitudeToString_UnknownFormat_Throws()
        {
            Assert.Throws<ArgumentException>(() => new Coordinate(14.0, 50.0).LatitudeToString("X", null));
        }

        [Fact]
        public void LongitudeToString_NaN_GivesNull()
        {
            // A NaN component gives null rather than text, which LongitudeConverter turns into
            // "-".
            Assert.Null(new Coordinate(double.NaN, 50.0).LongitudeToString("D", null));
        }
    }
}

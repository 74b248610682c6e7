/*
 * Round-trips one TrackPoint through Json.NET with default settings and checks that each set
 * property comes back, including a NaN course, a non-ASCII description and an enum point type.
 */
using System;
using Newtonsoft.Json;
using PassTrackPlugin.Model;
using Xunit;

namespace PassTrackPlugin.Tests
{
    public class TrackPointTests
    {
        [Fact]
        public void TrackPoint_GoesIntoOneJsonLineAndBack()
        {
            var point = new TrackPoint
            {
                PositionX = 14.25,
                PositionY = 50.5,
                PosDate = new DateTime(2026, 12, 14, 10, 30, 0),
                Cog = double.NaN,
                Sog = 5.5,
                Description = "Přístav",
                PointType = PassTrackModel.PointType.EntryPoint,
                LastDistance = 1234.5
            };

            // The plug-in writes each point with the default settings, one line per point.
            var line = JsonConvert.SerializeObject(point);
            var read = JsonConvert.DeserializeObject<TrackPoint>(line);

            // The stored file holds one point per line, so a line break inside the text would
            // split a point.
            Assert.DoesNotContain("\n", line);
            Assert.Equal(point.PositionX, read.PositionX);
            Assert.Equal(point.PositionY, read.PositionY);
            Assert.Equal(point.PosDate, read.PosDate);
            // Cog is nullable, so the NaN must come back as a value; .Value throws if it reads
            // back as null.
            Assert.True(double.IsNaN(read.Cog.Value));
            Assert.Equal(point.Sog, read.Sog);
            Assert.Equal(point.Description, read.Description);
            // Comparing with the enum member checks it reads back as the same member.
            Assert.Equal(PassTrackModel.PointType.EntryPoint, read.PointType);
            Assert.Equal(point.LastDistance, read.LastDistance);
        }
    }
}

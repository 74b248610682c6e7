using System;
using System.Linq;
using System.Text;

namespace PassTrackPlugin
{
    /// <summary>
    /// Represents a single coordinate ([longitude, latitude]).
    /// </summary>
    public class Coordinate
    {
        #region Private

        /// <summary>
        /// Format strings put no separator between the latitude and longitude parts, so ToString
        /// yields both values run together.
        /// </summary>
        private const string D_FORMAT_STRING = "{0:0#.00000}° {1}";
        private const string DM_FORMAT_STRING = "{0:0#}° {1:0#.0000}' {2}";
        private const string DMS_FORMAT_STRING = "{0:0#}° {1:0#}' {2:0#.00}\" {3}";
        
        private const string NORTH_FORMAT = "N";
        private const string SOUTH_FORMAT = "S";

        private const string EAST_FORMAT = "E";
        private const string WEST_FORMAT = "W";

        private const string D_FORMAT_NAME = "D"; // Decimal
        private const string DM_FORMAT_NAME = "DM"; // Degrees and Minutes
        private const string DMS_FORMAT_NAME = "DMS"; // Degrees, Minutes and Seconds

        /// <summary>
        /// Used by DistanceHaversine, TranslateByDegree and CrossTrackDistance; Distance uses its
        /// own 111120 m per degree instead.
        /// </summary>
        private const double R = 6371.0; // Radius of the Earth in km.
        /// <summary>
        /// Multiply degrees by RAD to get radians, e.g. 180 * RAD = PI.
        /// </summary>
        private const double RAD = 2.0*Math.PI/360.0; // 1 degree, in rad.
        /// <summary>
        /// Multiply radians by DEG to get degrees, e.g. PI * DEG = 180.
        /// </summary>
        private const double DEG = 360.0/(2*Math.PI); // 1 rad, in degree.
        private const double NAUTICAL_MILE = 1852.0; // 1 nautical mile, in meters.

        #endregion

        /// <summary>
        ///  Initializes a new instance of the Coordinate class with the coordinate being (0,0).
        /// </summary>
        public Coordinate()
            : this( 0.0, 0.0 )
        {

        }


        /// <summary>
        /// Initializes a new instance of the Coordinate class with the specified values.
        /// </summary>
        /// <param name="longitude">The decimal longitude of the new coordinate.</param>
        /// <param name="latitude">The decimal latitude of the new coordinate.</param>
        public Coordinate( double longitude, double latitude )
        {
            this.Longitude = longitude;
            this.Latitude = latitude;
        }

        /// <summary>
        /// Initializes a new instance of the Coordinate class that contains the values
        /// from the specified coordinate.
        /// </summary>
        /// <param name="coordinate">A coordinate from which to copy the coordinate.</param>
        public Coordinate( Coordinate coordinate )
        {
            this.Longitude = coordinate.Longitude;
            this.Latitude = coordinate.Latitude;
        }

        /// <summary>
        /// Gets or sets the value of the latitude coordinate.
        /// If double.IsNaN()==True, then the current instance is not a valid coordinate.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the value of the longitude coordinate.
        /// If double.IsNaN()==True, then the current instance is not a valid coordinate.
        /// </summary>
        public double Longitude { get; set; }

        /// <summary>
        /// Compares two coordinates and returns whether they are equal.
        /// </summary>
        /// <param name="c1">The first coordinate to compare.</param>
        /// <param name="c2">The second coordinate to compare.</param>
        /// <returns>True if both references are the same or the latitude and longitude values are equal; otherwise False.
        /// Two invalid coordinates (i.e. (Double.NaN, Double.NaN) are considered inequal.</returns>
        public static bool operator ==( Coordinate c1, Coordinate c2 )
        {
            // Same reference, including both null, is equal before any field is read.
            if ( object.ReferenceEquals( c1, c2 ) )
            {
                return true;
            }

            // If one is null, but not both, return false.
            if ( ( (object)c1 == null ) || ( (object)c2 == null ) )
            {
                return false;
            }

            // Plain double comparison, so a NaN in either coordinate makes two distinct instances
            // unequal.
            return ( c1.Latitude == c2.Latitude && c1.Longitude == c2.Longitude );
        }

        /// <summary>
        /// Compares two coordinates and returns whether they are not equal.
        /// </summary>
        /// <param name="c1">The first coordinate to compare.</param>
        /// <param name="c2">The second coordinate to compare.</param>
        /// <returns>True if the specified coordinates are not equal; otherwise False.
        /// Two invalid coordinates (i.e. (Double.NaN, Double.NaN) are considered inequal.</returns>
        public static bool operator !=( Coordinate c1, Coordinate c2 )
        {
            return !( c1 == c2 );
        }

        /// <summary>
        /// Compares this coordinate against the specified object and indicates whether
        /// both values are equal.
        /// </summary>
        /// <param name="obj">An object to inspect for equivalence.</param>
        /// <returns>True if the specified object is a coordinate equal to this instance; otherwise false.</returns>
        public override bool Equals( object obj )
        {
            // Null fails the type test, so Equals(null) returns false.
            if ( !( obj is Coordinate ) )
            {
                return false;
            }

            return ( this == (Coordinate)obj );
        }

        /// <summary>
        /// Calculates the great-circle distance between two coordinates.
        /// </summary>
        /// <param name="other">Other coordinate to measure distance to.</param>
        /// <returns>Distance in meters, at 111120 m per degree of arc.</returns>
        public double Distance(Coordinate other)
        {
            // Both longitudes are negated; the sign cancels in the squared sine of their
            // difference, so the result is unchanged.
            double lon1 = RAD * -this.Longitude;
            double lat1 = RAD * this.Latitude;

            double lon2 = RAD * -other.Longitude;
            double lat2 = RAD * other.Latitude;

            // Haversine form of the central angle t in radians.
            double t = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin((lat1 - lat2) / 2), 2) +
                                               Math.Cos(lat1) * Math.Cos(lat2) *
                                               Math.Pow(Math.Sin((lon1 - lon2) / 2), 2)));

            // t / RAD turns the angle into degrees; at 60 nautical miles of 1852 m per degree that
            // is 111120 m, e.g. one degree of latitude gives 111120 m.
            return 111120.0 * t / RAD; // Degrees of arc to meters
        }

        /// <summary>
        /// Calculates the geodesic distance in kilometers between
        /// two coordinates.
        /// </summary>
        /// <see cref="http://en.wikipedia.org/wiki/Haversine_formula"/>
        /// <param name="other">Other coordinate to measure distance to.</param>
        /// <returns>Geodesic distance in kilometers.</returns>
        public double DistanceHaversine( Coordinate other )
        {
            double dLat = ( other.Latitude - Latitude ) * RAD;
            double dLon = ( other.Longitude - Longitude ) * RAD;

            double lat1 = this.Latitude * RAD;
            double lat2 = other.Latitude * RAD;

            // a is the squared half-chord; it stays in 0..1 for finite inputs, which keeps both
            // square roots real.
            double a = ( Math.Sin( dLat / 2 ) * Math.Sin( dLat / 2 ) ) +
                       ( Math.Sin( dLon / 2 ) * Math.Sin( dLon / 2 ) * Math.Cos( lat1 ) * Math.Cos( lat2 ) );

            // Result is in kilometres, unlike Distance which returns meters.
            return 2.0 * Math.Atan2( Math.Sqrt( a ), Math.Sqrt( 1.0 - a ) ) * R;
        }

        /// <summary>
        /// Translates this coordinate by given distance and bearing.
        /// </summary>
        /// <param name="dist">Distance in meters.</param>
        /// <param name="brng">Bearing in degrees.</param>
        /// <returns>Translated coordinate.</returns>
        public Coordinate TranslateByDegree(double dist, double brng)
        {
            Coordinate coordinate = new Coordinate();

            // The angular distance dist / R needs kilometres because R is in kilometres; e.g. 1000
            // m becomes 1 km, about 0.000157 rad.
            dist /= 1000.0; // Convert from meters to kilometers

            coordinate.Latitude = Math.Asin(Math.Sin(this.Latitude * RAD) * Math.Cos(dist / R) +
                                     Math.Cos(this.Latitude * RAD) * Math.Sin(dist / R) * Math.Cos(brng * RAD)) * DEG;
            // Uses the latitude just computed above, so the latitude must be set first. The
            // longitude is not normalised and can leave -180..180.
            coordinate.Longitude = (this.Longitude * RAD +
                                    Math.Atan2(Math.Sin(brng * RAD) * Math.Sin(dist / R) * Math.Cos(this.Latitude * RAD),
                                               Math.Cos(dist / R) -
                                               Math.Sin(this.Latitude * RAD) * Math.Sin(coordinate.Latitude * RAD))) * DEG;

            return coordinate;
        }

        /// <summary>
        /// Calculates the bearing in radians from this coordinate to specified target coordinate
        /// using the 'Great circle' formula; to be used for direction calculation to the 'next' marker.
        /// </summary>
        /// <param name="other">Target coordinate to calculate to.</param>
        /// <returns>The bearing in radians.</returns>
        private double BearingInRad(Coordinate other)
        {
            double dLon = ( other.Longitude - Longitude ) * RAD;

            double lat1 = Latitude * RAD;
            double lat2 = other.Latitude * RAD;

            double x = Math.Sin(dLon) * Math.Cos(lat2);
            double y = (Math.Cos(lat1) * Math.Sin(lat2)) - (Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon));

            // Atan2(east, north) gives the initial bearing from north, clockwise, in -PI..PI.
            return Math.Atan2(x, y);
        }

        public double Bearing( Coordinate other )
        {
            double brng = BearingInRad( other );

            // Adding 360 before the modulo maps negative bearings into 0..360, e.g. -90 becomes
            // 270.
            return ( 360.0 + brng * DEG ) % 360.0; // Normalize 0 - 360 degree.
        }

        /// <summary>
        /// Calculates the cross track distance of this coordinate from the great circle route between two points.
        /// </summary>
        /// <param name="p1">The start point of the route.</param>
        /// <param name="p2">The end point for the route(the destination).</param>
        /// <returns>The signed cross track distance in meters.</returns>
        public double CrossTrackDistance(Coordinate p1, Coordinate p2)
        {
            // dist13 is the distance from p1 to this point in kilometres, so dist13 / R is the
            // angular distance.
            double dist13 = p1.DistanceHaversine(this);
            double brng13 = p1.BearingInRad(this);
            double brng12 = p1.BearingInRad(p2);

            // Positive when this point lies right of the p1 to p2 track; scaled by R * 1000 into
            // meters.
            return Math.Asin(Math.Sin(dist13 / R) * Math.Sin(brng13 - brng12)) * R * 1000.0;
        }

        /// <summary>
        /// Intersection of the great circles leaving this point at bearing brngThis and other at
        /// brngOther, both in degrees. Returns null for coincident points, infinitely many
        /// intersections or an ambiguous one.
        /// </summary>
        public Coordinate Intersection(Coordinate other, double brngThis, double brngOther)
        {
            double lat1 = this.Latitude * RAD;
            double lat2 = other.Latitude * RAD;

            double lon1 = this.Longitude * RAD;
            double lon2 = other.Longitude * RAD;

            double brng13 = brngThis * RAD;
            double brng23 = brngOther * RAD;

            double dLon = (other.Longitude - Longitude) * RAD;
            double dLat = (other.Latitude - Latitude) * RAD;

            double sinHalfDnAngleBtwPoints = Math.Sin(dLat / 2.0);
            double sinHalfDeAngleBtwPoints = Math.Sin(dLon / 2.0);

            double angDistBtw = 2.0 * Math.Asin(Math.Sqrt(sinHalfDnAngleBtwPoints * sinHalfDnAngleBtwPoints + Math.Cos(lat1) * Math.Cos(lat2) * sinHalfDeAngleBtwPoints * sinHalfDeAngleBtwPoints));
            // Coincident points give no defined base line, so there is no intersection to compute.
            if (angDistBtw == 0.0)
                return null;

            // initial/final bearings between points
            double brngFromOneToTwo = Math.Acos((Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(angDistBtw)) / (Math.Sin(angDistBtw) * Math.Cos(lat1)));
            // Rounding can push the Acos argument slightly outside -1..1 and give NaN; zero is
            // used in its place.
            if (double.IsNaN(brngFromOneToTwo))
                brngFromOneToTwo = 0.0; // protect against rounding

            double brngFromTwoToOne = Math.Acos((Math.Sin(lat1) - Math.Sin(lat2) * Math.Cos(angDistBtw)) / (Math.Sin(angDistBtw) * Math.Cos(lat2)));

            double brng12 = 0.0;
            double brng21 = 0.0;
            // The sign of the longitude difference chooses which of the two Acos results is the
            // bearing from point 1 and which from point 2.
            if (Math.Sin(dLon) > 0.0)
            {
                brng12 = brngFromOneToTwo;
                brng21 = 2.0 * Math.PI - brngFromTwoToOne;

            }
            else
            {
                brng12 = 2.0 * Math.PI - brngFromOneToTwo;
                brng21 = brngFromTwoToOne;
            }

            // Folds the angle difference into -PI..PI; note that C# % keeps the sign of the
            // dividend.
            double dRngOne = ((brng13 - brng12 + Math.PI) % (2.0 * Math.PI) - Math.PI);  // Angle 2-1-3
            double dRngTwo = ((brng21 - brng23 + Math.PI) % (2.0 * Math.PI) - Math.PI);  // Angle 1-2-3

            if ((Math.Sin(dRngOne) == 0.0) && (Math.Sin(dRngTwo) == 0.0))
                return null; // infinite intersections
            // Opposite signs mean the two routes head away on different sides of the base line.
            if (Math.Sin(dRngOne) * Math.Sin(dRngTwo) < 0.0)
                return null; // ambiguous intersection

            double dRng3 = Math.Acos(-Math.Cos(dRngOne) * Math.Cos(dRngTwo) + Math.Sin(dRngOne) * Math.Sin(dRngTwo) * Math.Cos(angDistBtw));
            double angle13 = Math.Atan2(Math.Sin(angDistBtw) * Math.Sin(dRngOne) * Math.Sin(dRngTwo), Math.Cos(dRngTwo) + Math.Cos(dRngOne) * Math.Cos(dRng3));
            double lat3 = Math.Asin(Math.Sin(lat1) * Math.Cos(angle13) + Math.Cos(lat1) * Math.Sin(angle13) * Math.Cos(brng13));
            double dLon13 = Math.Atan2(Math.Sin(brng13) * Math.Sin(angle13) * Math.Cos(lat1), Math.Cos(angle13) - Math.Sin(lat1) * Math.Sin(lat3));
            double lon3 = lon1 + dLon13;
            // Adding 3PI before the modulo keeps the operand positive, e.g. lon3 = -PI - 0.1 maps
            // to PI - 0.1.
            lon3 = (lon3 + 3.0 * Math.PI) % (2.0 * Math.PI) - Math.PI;  // normalise to -180..+180

            return new Coordinate(lon3 * DEG, lat3 * DEG);
        }

        /// <summary>
        /// Returns latitude and longitude coordinates as a degrees and decimal minutes.
        /// 
        /// Splits decimal degree values and returns them as unsigned values plus
        /// N/S, E/W indicators. Degrees are truncated down (floor).
        /// </summary>
        /// <param name="latDeg">Int32, Output, unsigned latitude degrees</param>
        /// <param name="latMin">Double, Output, latitude double minutes</param>
        /// <param name="north">Bool, Output, latitude north or south (N or S)</param>
        /// <param name="lonDeg">Int32, Output, unsigned longitude degrees</param>
        /// <param name="lonMin">Double, Output, longitude double minutes</param>
        /// <param name="east">Bool, Output, longitude east or west (E/W)</param>
        internal void GetDM(out int latDeg, out Double latMin, out Boolean north,
                            out int lonDeg, out Double lonMin, out Boolean east)
        {
            // Zero counts as north; the sign is dropped so degrees and minutes are unsigned.
            north = (Latitude >= 0);
            Double latitude = Math.Abs(Latitude);
            latDeg = (int)Math.Floor(latitude);
            // Fractional degree times 60, e.g. 50.5 gives 50 and 30.0 minutes.
            latMin = (latitude - latDeg) * 60.0;

            east = (Longitude >= 0);
            Double longitude = Math.Abs(Longitude);
            lonDeg = (int)Math.Floor(longitude);
            lonMin = (longitude - lonDeg) * 60.0;
        }

        /// <summary>
        /// Returns latitude and longitude coordinates as a degrees, minutes and decimal seconds.
        /// 
        /// Splits decimal degree values and returns them as unsigned values plus
        /// N/S, E/W indicators. Degrees and minutes are truncated down (floor).
        /// </summary>
        /// <param name="latDeg">Int32, Output, unsigned latitude degrees</param>
        /// <param name="latMin">Int32, Output, latitude minutes</param>
        /// <param name="latSec">Double, Output, latitude double seconds</param>
        /// <param name="north">Bool, Output, latitude north or south (N or S)</param>
        /// <param name="lonDeg">Int32, Output, unsigned longitude degrees</param>
        /// <param name="lonMin">Int32, Output, longitude minutes</param>
        /// <param name="lonSec">Double, Output, longitude double seconds</param>
        /// <param name="east">Bool, Output, longitude east or west (E/W)</param>
        internal void GetDMS(out int latDeg, out int latMin, out Double latSec, out Boolean north,
                             out int lonDeg, out int lonMin, out Double lonSec, out Boolean east)
        {
            north = (Latitude >= 0);
            Double latitude = Math.Abs(Latitude);
            latDeg = (int)Math.Floor(latitude);

            // Leaves only the fraction of a degree, e.g. 50.5125 becomes 0.5125, so 30 minutes and
            // 45.0 seconds.
            latitude -= latDeg;

            latMin = (int)Math.Floor(latitude * 60.0);
            latSec = ((latitude * 60.0) - latMin) * 60.0;


            east = (Longitude >= 0);
            Double longitude = Math.Abs(Longitude);
            lonDeg = (int)Math.Floor(longitude);

            longitude -= lonDeg;

            lonMin = (int)Math.Floor(longitude * 60.0);
            lonSec = ((longitude * 60.0) - lonMin) * 60.0;
        }

        /// <summary>
        /// Returns a string representation of the current coordinate; uses the default formatting ("D").
        /// </summary>
        /// <returns>A string representation of the current coordinate.</returns>
        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// Returns a string representation of the current coordinate, using the specified string format.
        /// </summary>
        /// <param name="format">One of the formats: "D", "DM", or "DMS".</param>
        /// <returns>A string representation of the current coordinate, using the specified format.</returns>
        public string ToString(string format)
        {
            return ToString(format, null);
        }

        /// <summary>
        /// Returns a string representation of the current coordinate, using the specified string format
        /// and provider-specific formatting information.
        /// </summary>
        /// <param name="format">One of the formats: "D", "DM", or "DMS".</param>
        /// <param name="formatProvider">An IFormatProvider that supplies culture-specific information to this format.</param>
        /// <returns>A string representation of the current coordinate, using the specified format and
        /// provider-specific formatting information.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Any NaN component returns null instead of a string.
            if (double.IsNaN(Latitude) || double.IsNaN(Longitude))
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(format))
                format = D_FORMAT_NAME;

            #region Degrees, Minutes
            int latDeg = 0;
            int lonDeg = 0;
            Double latMin = 0.0;
            Double lonMin = 0.0;
            Boolean north = false;
            Boolean east = false;
            #endregion

            #region Degrees, Minutes, Seconds
            Double latSec = 0.0;
            Double lonSec = 0.0;
            int latDMSMin = 0;
            int lonDMSMin = 0;
            #endregion

            // Format match ignores case, so "dm" works like "DM"; other values throw.
            switch (format.ToUpper())
            {
                case D_FORMAT_NAME:
                    // Zero is written S/W here, while DM and DMS write N/E for zero because GetDM
                    // and GetDMS test >= 0.
                    sb.AppendFormat(formatProvider, D_FORMAT_STRING, Math.Abs(Latitude), (Latitude > 0) ? NORTH_FORMAT : SOUTH_FORMAT);
                    sb.AppendFormat(formatProvider, D_FORMAT_STRING, Math.Abs(Longitude), (Longitude > 0) ? EAST_FORMAT : WEST_FORMAT);
                    break;
                case DM_FORMAT_NAME:
                    GetDM(out latDeg, out latMin, out north, out lonDeg, out lonMin, out east);
                    sb.AppendFormat(formatProvider, DM_FORMAT_STRING, latDeg, latMin, (north) ? NORTH_FORMAT : SOUTH_FORMAT);
                    sb.AppendFormat(formatProvider, DM_FORMAT_STRING, lonDeg, lonMin, (east) ? EAST_FORMAT : WEST_FORMAT);
                    break;
                case DMS_FORMAT_NAME:
                    GetDMS(out latDeg, out latDMSMin, out latSec, out north, out lonDeg, out lonDMSMin, out lonSec, out east);
                    sb.AppendFormat(formatProvider, DMS_FORMAT_STRING, latDeg, latDMSMin, latSec, (north) ? NORTH_FORMAT : SOUTH_FORMAT);
                    sb.AppendFormat(formatProvider, DMS_FORMAT_STRING, lonDeg, lonDMSMin, lonSec, (east) ? EAST_FORMAT : WEST_FORMAT);
                    break;
                default:
                    throw new ArgumentException("Coordinate.ToString(): Invalid formatting string.");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same as ToString but with the latitude part only; only a NaN latitude returns null.
        /// </summary>
        public string LatitudeToString(string format, IFormatProvider formatProvider)
        {
            if (double.IsNaN(Latitude))
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            if( string.IsNullOrEmpty( format ) )
                format = D_FORMAT_NAME;

            #region Degrees, Minutes
            int latDeg = 0;
            int lonDeg = 0;
            Double latMin = 0.0;
            Double lonMin = 0.0;
            Boolean north = false;
            Boolean east = false;
            #endregion

            #region Degrees, Minutes, Seconds
            Double latSec = 0.0;
            Double lonSec = 0.0;
            int latDMSMin = 0;
            int lonDMSMin = 0;
            #endregion

            switch (format.ToUpper())
            {
                case D_FORMAT_NAME:
                    sb.AppendFormat(formatProvider, D_FORMAT_STRING, Math.Abs(Latitude), (Latitude > 0) ? NORTH_FORMAT : SOUTH_FORMAT);
                    break;
                case DM_FORMAT_NAME:
                    GetDM(out latDeg, out latMin, out north, out lonDeg, out lonMin, out east);
                    sb.AppendFormat(formatProvider, DM_FORMAT_STRING, latDeg, latMin, (north) ? NORTH_FORMAT : SOUTH_FORMAT);
                    break;
                case DMS_FORMAT_NAME:
                    GetDMS(out latDeg, out latDMSMin, out latSec, out north, out lonDeg, out lonDMSMin, out lonSec, out east);
                    sb.AppendFormat(formatProvider, DMS_FORMAT_STRING, latDeg, latDMSMin, latSec, (north) ? NORTH_FORMAT : SOUTH_FORMAT);
                    break;
                default:
                    throw new ArgumentException("Coordinate.ToString(): Invalid formatting string.");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same as ToString but with the longitude part only; only a NaN longitude returns null.
        /// </summary>
        public string LongitudeToString(string format, IFormatProvider formatProvider)
        {
            if (double.IsNaN(Longitude))
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(format))
                format = D_FORMAT_NAME;

            #region Degrees, Minutes
            int latDeg = 0;
            int lonDeg = 0;
            Double latMin = 0.0;
            Double lonMin = 0.0;
            Boolean north = false;
            Boolean east = false;
            #endregion

            #region Degrees, Minutes, Seconds
            Double latSec = 0.0;
            Double lonSec = 0.0;
            int latDMSMin = 0;
            int lonDMSMin = 0;
            #endregion

            switch (format.ToUpper())
            {
                case D_FORMAT_NAME:
                    sb.AppendFormat(formatProvider, D_FORMAT_STRING, Math.Abs(Longitude), (Longitude > 0) ? EAST_FORMAT : WEST_FORMAT);
                    break;
                case DM_FORMAT_NAME:
                    GetDM(out latDeg, out latMin, out north, out lonDeg, out lonMin, out east);
                    sb.AppendFormat(formatProvider, DM_FORMAT_STRING, lonDeg, lonMin, (east) ? EAST_FORMAT : WEST_FORMAT);
                    break;
                case DMS_FORMAT_NAME:
                    GetDMS(out latDeg, out latDMSMin, out latSec, out north, out lonDeg, out lonDMSMin, out lonSec, out east);
                    sb.AppendFormat(formatProvider, DMS_FORMAT_STRING, lonDeg, lonDMSMin, lonSec, (east) ? EAST_FORMAT : WEST_FORMAT);
                    break;
                default:
                    throw new ArgumentException("Coordinate.ToString(): Invalid formatting string.");
            }

            return sb.ToString();
        }
    }
}

namespace PassTrackPlugin.Convertors
{
    /// <summary>
    /// The coordinate units.
    /// </summary>
    public enum CoordinateUnits
    {
        /// <summary>
        /// The meters.
        /// </summary>
        Meters,

        /// <summary>
        /// The degrees.
        /// </summary>
        Degrees,
    }

    /// <summary>
    /// Distance units strings
    /// </summary>
    public enum DistanceUnits
    {
        /// <summary>
        /// Nautical miles name
        /// </summary>
        NauticalMiles,

        /// <summary>
        /// Kilometers name
        /// </summary>
        Kilometers,

        /// <summary>
        /// Meters name
        /// </summary>
        Meters,
    }
}

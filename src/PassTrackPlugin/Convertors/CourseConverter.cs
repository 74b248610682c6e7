namespace PassTrackPlugin.Convertors
{
    /// <summary>
    /// Course over ground in degrees as text, e.g. 45 gives "045°"; NaN, a fix without a course, gives "-".
    /// </summary>
    public static class CourseConverter
    {
        public static string ConvertToString(double course)
        {
            return double.IsNaN(course) ? "-" : string.Format("{0:000}°", course);
        }
    }
}

namespace PassTrackPlugin
{
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Windows.Controls;

    using GisCore;
    using GisCore.PluginProperties;

    [Export]
    public class PassTrackPluginProperties : APluginProperties<PassTrackPluginProperties>
    {
        /// <summary>
        /// Time in seconds
        /// </summary>
        private int _timeLog;

        /// <summary>
        /// Distance in meters
        /// </summary>
        private double _distanceLog;

        /// <summary>
        /// Filled by MEF with the PassTrackPlugin export; until composition runs, GetPluginInfo
        /// returns null.
        /// </summary>
        [Import(typeof(PassTrackPlugin))]
        private IPluginInfo _iPluginInfo;

        /// <summary>
        /// Constructor with default settings
        /// </summary>
        public PassTrackPluginProperties()
        {
            // Defaults go through the property setters, so the minimum of 10 also applies to them.
            this.TimeLog = 60;

            // The trailing backslash is part of the default; the setter stores any path as given,
            // with no check or normalising.
            this.PathToTrack = @"c:\data\tracklog\";

            this.DistanceLog = 50;
        }

        /// <summary>
        /// The get control.
        /// </summary>
        /// <returns>
        /// Control null because no properties
        /// </returns>
        public override UserControl GetControl()
        {
            // Returning null means no custom control is supplied for these settings.
            return null;
        }

        /// <summary>
        /// The get plugin info.
        /// </summary>
        /// <returns>
        /// Information about plugin
        /// </returns>
        public override IPluginInfo GetPluginInfo()
        {
            return _iPluginInfo;
        }

        /// <summary>
        /// Minimum value is 10 seconds
        /// </summary>
        [Description("Interval záznamu trasy v sekundách (min 10 s)")]
        [Category("PassTrack")]
        [DisplayName("Interval záznamu trasy v s")]
        public int TimeLog
        {
            get
            {
                return _timeLog;
            }

            set
            {
                // Values below 10 are raised to 10 rather than rejected, so setting 3 stores 10
                // and setting 25 stores 25; the constructor's 60 passes unchanged.
                _timeLog = value >= 10 ? value : 10;
            }
        }

        /// <summary>
        /// Path to the folder for saving the track log
        /// </summary>
        private string _pathToTrack;

        [Category("PassTrack")]
        [Description("Cesta k uloženým track logům")]
        [DisplayName("Cesta k track logům")]
        public string PathToTrack
        {
            get => _pathToTrack;
            set => _pathToTrack = value;
        }

        /// <summary>
        /// The distance log.
        /// </summary>
        [Description("Minimální vzdálenost mezi jednotlivými body, které se zaznamenávají v trase v metrech (min 10 m)")]
        [DisplayName("Vzdálenost mezi logy v m")]
        [Category("PassTrack")]
        public double DistanceLog
        {
            get
            {
                return _distanceLog;
            }

            set
            {
                // Same floor as TimeLog: 4.5 becomes 10 metres, while 50 and anything above 10 are
                // stored as given.
                _distanceLog = value >= 10 ? value : 10;
            }
        }

        /// <summary>
        /// Full path to the current track log
        /// </summary>
        private string _currentTrackLog;

        /// <summary>
        /// The current track log.
        /// </summary>
        [Browsable(false)]
        public string CurrentTrackLog
        {
            get => _currentTrackLog;
            set => _currentTrackLog = value;
        }
    }
}

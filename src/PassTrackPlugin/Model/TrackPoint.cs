/*
 * Holds one position along a track: x/y coordinates, an optional timestamp, optional course and
 * speed, a description, a point type and the running distance. It supports data binding through
 * INotifyPropertyChanged. Every setter except PointType's stores the new value first and then
 * raises PropertyChanged for that property, so listeners read the updated value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Geometry;
using GisCore;
using static PassTrackPlugin.Model.PassTrackModel;

namespace PassTrackPlugin.Model
{
    public class TrackPoint:INotifyPropertyChanged
    {
        private double _positionX;

        public double PositionX
        {
            get { return _positionX; }
            set { _positionX = value;
                // The event is raised on every assignment, even when the new value equals the old
                // one.
                PropertyChanged.Raise(()=>PositionX);
            }
        }

        private double _positionY;

        public double PositionY
        {
            get { return _positionY; }
            set { _positionY = value; PropertyChanged.Raise(() => PositionY); }
         }

        private DateTime? _posDate;

        public DateTime? PosDate
        {
            get { return _posDate; }
            set { _posDate = value; PropertyChanged.Raise(() => PosDate); }
         }

        private double? _cog;

        /// <summary>
        /// Course and speed are nullable, so a point can record a position without them; null is
        /// stored and announced like any other value.
        /// </summary>
        public double? Cog
        {
            get { return _cog; }
            set { _cog = value; PropertyChanged.Raise(() => Cog); }
        }

        private double? _sog;

        public double? Sog
        {
            get { return _sog; }
            set { _sog = value; PropertyChanged.Raise(() => Sog); }
        }

        private string _description;

        public string Description
        {
            get { return _description; }
            set { _description = value; PropertyChanged.Raise(() => Description); }
        }

        private PointType _pointType;

        public PointType PointType
        {
            get { return _pointType; }
            // Unlike the other setters, this raises no PropertyChanged, so bound views do not
            // refresh when PointType changes.
            set { _pointType = value; }
        }

        private double _lastDistance;

        public double LastDistance
        {
            get { return _lastDistance; }
            // Holds the track's distance up to this point: the previous track point's LastDistance
            // plus the distance from it. The first point of a track has no predecessor, so this
            // stays at its default of 0 unless set.
            set { _lastDistance = value; PropertyChanged.Raise(() => LastDistance); }
        }

        /// <summary>
        /// Subscribers receive a notification after each property assignment.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

    }
}

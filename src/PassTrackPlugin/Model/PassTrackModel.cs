/*
 * Holds one pass track for data binding: its handled track points, name, start and end times,
 * distance, duration and selection flag. Each setter stores the new value and then raises
 * PropertyChanged for that property. No setter checks whether the value has changed, so assigning
 * the same value still notifies listeners. The points collection is created in the constructor,
 * and MapVisualizer gives it to its map layer.
 */
using System;
using System.ComponentModel;
using GisCore;
using GisCore.Collections;

namespace PassTrackPlugin.Model
{
    public class PassTrackModel : INotifyPropertyChanged
    {
        public enum PointType { TrackPoint, EntryPoint };

        private DispatchingObservableCollection<TrackPoint> _handledPoints;
        private string _name;
        private DateTime? _startDateTime;
        private DateTime? _endDateTime;
        private double _distance;
        private TimeSpan? _duration;
        private bool _isSelected;
        

        /// <summary>
        /// MapVisualizer reads this property once, when it builds its layer. If the collection is
        /// replaced afterwards, that change notification is the only signal consumers receive.
        /// </summary>
        public DispatchingObservableCollection<TrackPoint> HandledPoints
        {
            get
            {
                return _handledPoints;
            }
            set
            {
                _handledPoints = value;
                // The lambda selects the property whose name Raise reports to listeners.
                PropertyChanged.Raise(() => HandledPoints);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                PropertyChanged.Raise(() => Name);
            }
        }

        public DateTime? StartDateTime
        {
            get
            {
                return _startDateTime;
            }
            set
            {
                _startDateTime = value;
                PropertyChanged.Raise(() => StartDateTime);
            }
        }

        public DateTime? EndDateTime
        {
            get
            {
                return _endDateTime;
            }
            set
            {
                _endDateTime = value;
                PropertyChanged.Raise(() => EndDateTime);
            }
        }

        public double Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
                PropertyChanged.Raise(() => Distance);
            }
        }

        public TimeSpan? Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                PropertyChanged.Raise(() => Duration);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                PropertyChanged.Raise(() => IsSelected);
            }
        }

        public PassTrackModel()
        {
            // The collection is created here so HandledPoints is not null when MapVisualizer reads
            // it right after construction. It stays non-null unless a caller assigns null.
            _handledPoints = new DispatchingObservableCollection<TrackPoint>();

        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Keeps the tracking plugin's state: the list of stored tracks, the track being recorded, the one
 * shown as current, and the latest GPS fix. Callers first set the GPS fields or call
 * SetCurrentGpsPosition, then may call CalcDistanceTraveled and pass its result to AddGPSPoint,
 * which saves the point through the DAO, updates the recording track's statistics and bounding
 * box, and draws it on the map. StartTrack resumes or creates the recording track and EndTrack
 * closes it; both read PluginProperties, which must be assigned first. Refresh reloads AllTracks
 * through the DAO, and track entries are added, removed or built by snapping to a nearby place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using WELNEVEL.NAVIS.NavisDb;
using WELNEVEL.NAVIS.NavisDb.DataAccess;
using System.Collections.ObjectModel;
using WELNEVEL.NAVIS.Commons;
using WELNEVEL.MapSuiteEx;
using WELNEVEL.SystemEx;
using System.Windows;
using ThinkGeo.MapSuite.Core;
using System.Reflection.Emit;
using WELNEVEL.MapSuiteEx.ProjectionExtensions;
using NLog;


namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
    /// <summary>
    /// Všechna data trackovacího pluginu
    /// </summary>
    public class PassTrackModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Written to only in SnapToPlace, when the position is NaN.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// DAO trackovací tabulky
        /// </summary>
        private NavisDAO _dao = null;

        /// <summary>       
        /// Všechny tracky
        /// </summary>
        private ObservableCollection<Track> _allTracks = null;

        /// <summary>
        /// Aktuální trak
        /// </summary>
        private Track _currentTrack = null;

        /// <summary>
        /// Mapový vizualizér
        /// </summary>
        private MapVisualizer _mapVisualizer;

        /// <summary>
        /// The public Current* fields make up the latest GPS fix; callers assign them directly, and
        /// AddGPSPoint copies all of them into the stored point.
        /// </summary>
        public DateTime? CurrentGpsTime;

        public Double? CurrentAltitude;

        public Int32? CurrentCOG;

        public Int32? CurrentSOG;

        /// <summary>
        /// Must be set before AddGPSPoint or CalcDistanceTraveled runs, because both read it
        /// without a null check.
        /// </summary>
        public Coordinate CurrentGpsCoord;

        /// <summary>
        /// Holds the same fix projected into the map's SRS by SetCurrentGpsPosition; nothing in
        /// this class reads it back.
        /// </summary>
        public PointShape CurrentProjectedPosition;

        /// <summary>
        /// Predchozi souradnice (pouzivane pro vypocet prujezdu)
        /// </summary>
        private WELNEVEL.SystemEx.Coordinate PreviousGPSCoord = null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The date filters start at the moment of construction; GetAllTracks uses only their date
        /// part, and only while IsDateFilterActive is true.
        /// </summary>
        private DateTime _dateFromFilter = DateTime.Now;

        private DateTime _dateToFilter = DateTime.Now;

        private bool _IsDateFilterActive = false;


        /// <summary>
        /// AllTracks stays null until Refresh or a setter assigns it, and PluginProperties is null
        /// until a caller sets it.
        /// </summary>
        public PassTrackModel(MapVisualizer mapVisualizer, NavisDAO dao)
        {
            this._mapVisualizer = mapVisualizer;
            this._dao = dao;
            // DateTime.MinValue marks that no point has been recorded yet; StartTrack resets it to
            // the same value.
            LastGpsPointTime = DateTime.MinValue;
        }

        /// <summary>
        /// Holds the local clock time of the last AddGPSPoint call, not the GPS time of that point.
        /// </summary>
        public DateTime LastGpsPointTime { get; private set; }
              

        private Track _recordingTrack = null;

        /// <summary>
        /// IsRecording is derived from this property being non-null, so setting it also changes the
        /// recording state.
        /// </summary>
        public Track RecordingTrack
        {
            get { return this._recordingTrack; }
            private set
            {
                this._recordingTrack = value;
                (PropertyChanged).Raise(() => RecordingTrack);
            }
        }

        /// <summary>
        /// Stays false after StartTrack until the first AddGPSPoint, so the first point of a
        /// session adds no distance.
        /// </summary>
        public Boolean HasPreviousGPSCoord { get { return PreviousGPSCoord != null; } }

        #region public properties

        /// <summary>
        /// Všechny tracky
        /// </summary>
        public ObservableCollection<Track> AllTracks
        {
            get
            {
                return this._allTracks;
            }
            set
            {
                this._allTracks = value;
                (PropertyChanged).Raise(() => AllTracks);
            }
        }

        /// <summary>
        /// Aktualni track
        /// </summary>
        public Track CurrentTrack
        {
            get
            {
                return this._currentTrack;
            }
            set
            {
                this._currentTrack = value;
                (PropertyChanged).Raise(() => CurrentTrack);
            }
        }

        /// <summary>
        /// Příznak zda je aktivní filtrování tracku podle data
        /// </summary>
        public bool IsDateFilterActive
        {
            get
            {
                return this._IsDateFilterActive;
            }
            set
            {
                // PropertyChanged is raised only when the value really changes, so repeated
                // assignments do not trigger a reload in listeners.
                if (this._IsDateFilterActive != value)
                {
                    this._IsDateFilterActive = value;
                    (PropertyChanged).Raise(() => IsDateFilterActive);
                }
            }
        }

        /// <summary>
        /// Vrací true, pokud probíhá nahrávání tracku
        /// </summary>
        public bool IsRecording
        {
            get { return RecordingTrack != null; }
        }

        /// <summary>
        /// Datum od pro filtrovani
        /// </summary>
        public DateTime DateFromFilter
        {
            get
            {
                return this._dateFromFilter;
            }
            set
            {
                if (this._dateFromFilter != value)
                {
                    this._dateFromFilter = value;
                    (PropertyChanged).Raise(() => DateFromFilter);
                }
            }
        }

        /// <summary>
        /// Datum do pro filtrovani
        /// </summary>
        public DateTime DateToFilter
        {
            get
            {
                return this._dateToFilter;
            }
            set
            {
                if (this._dateToFilter != value)
                {
                    this._dateToFilter = value;
                    (PropertyChanged).Raise(() => DateToFilter);
                }
            }
        }
      
        #endregion

        /// <summary>
        /// Vypocte vzdalenost mezi aktualni a predchozi GPS pozici
        /// </summary>
        /// <returns>Vraci vzdalenost, 0 pokud predchozi pozice neni znama</returns>
        public Double CalcDistanceTraveled()
        {
            // With no previous fix the result is 0, so the first point after StartTrack adds
            // nothing to the distance.
            var result = 0.0;
            
            if (PreviousGPSCoord != null)
                result = Math.Abs(CurrentGpsCoord.Distance(PreviousGPSCoord));

            return result;
        }

        public PassTrackPluginProperties PluginProperties { get; set; }

        #region private methods
        private System.Collections.ObjectModel.ObservableCollection<Track> GetAllTracks()
        {
            if (IsDateFilterActive)
            {
                // The filter bounds drop their time of day and the upper bound moves to the next
                // midnight. A DateToFilter of 14:30 on some day becomes 00:00 of the following
                // day, so the whole end day is included.
                var from = new DateTime(DateFromFilter.Year, DateFromFilter.Month, DateFromFilter.Day);
                var to = new DateTime(DateToFilter.Year, DateToFilter.Month, DateToFilter.Day).AddDays(1);
                return _dao.GetTracks(from, to);
            }
            else
            {
                return _dao.GetTracks();
            }
        }

        /// <summary>
        /// lon and lat are taken as WGS84 (EPSG 4326); the coordinate keeps them raw, and the point
        /// shape is projected in place into mapSrs.
        /// </summary>
        public void SetCurrentGpsPosition(double lon, double lat, int mapSrs)
        {
            this.CurrentGpsCoord = new Coordinate(lon, lat);
            this.CurrentProjectedPosition = new PointShape(lon, lat);

            this.CurrentProjectedPosition.ProjectMe(4326, mapSrs);
        }

        /// <summary>
        /// Requires a running recording, because RecordingTrack is dereferenced without a check.
        /// The current fix is also projected to SRS 102067 so the point stores both coordinate
        /// sets.
        /// </summary>
        public void AddGPSPoint(float distTraveled)
        {
            var pwgs84 = new TPointShape(CurrentGpsCoord.Longitude, CurrentGpsCoord.Latitude, 4326);
            var pjtsk = pwgs84.Project(102067);

            // PositionX receives latitude and PositionY longitude, the same mapping AddTrackPoint
            // uses below.
            var trPnt = new TrackPoint()
            {
                PositionX = CurrentGpsCoord.Latitude,
                PositionY = CurrentGpsCoord.Longitude,
                PositionXJTSK = pjtsk.X,
                PositionYJTSK = pjtsk.Y,
                PositionZ = CurrentAltitude,
                COG = CurrentCOG,
                SOG = CurrentSOG,
                PosDate = CurrentGpsTime
            };

            _dao.AddTrackPoint(this.RecordingTrack, trPnt, true);

            // Speed is meters converted to miles divided by hours since StartDate, using the
            // distance from before this point is added. For example, 1609.344 m after 30 minutes
            // gives 1 / 0.5 = 2. Without a StartDate the float division is by 0f, which gives
            // infinity or NaN rather than an exception.
            RecordingTrack.AverageSpeed = (float)DistanceConverter.MetersToMiles(RecordingTrack.DistanceTraveled ?? 0.0) / (RecordingTrack.StartDate.HasValue ? (float)(DateTime.Now.Subtract(RecordingTrack.StartDate.Value).TotalSeconds) / 3600.0f : 0f);
            RecordingTrack.DistanceTraveled += distTraveled;
            RecordingTrack.PntCount = RecordingTrack.PntCount + 1;

            LastGpsPointTime = DateTime.Now;

            Double lon = CurrentGpsCoord.Longitude;
            Double lat = CurrentGpsCoord.Latitude;

            // The bounding box is kept in degrees as floats. A new track starts with Max at
            // Single.MinValue and Min at Single.MaxValue, so its first point sets all four edges.
            if (lon > RecordingTrack.MaxX) RecordingTrack.MaxX = (float)lon;
            if (lat > RecordingTrack.MaxY) RecordingTrack.MaxY = (float)lat;
            if (lon < RecordingTrack.MinX) RecordingTrack.MinX = (float)lon;
            if (lat < RecordingTrack.MinY) RecordingTrack.MinY = (float)lat;
       

            // Saved so that the next CalcDistanceTraveled measures from this point.
            PreviousGPSCoord = CurrentGpsCoord;
            _dao.SaveChanges();

            // The map receives the point only while the recording track is visible.
            if (RecordingTrack.Visible)
            {           
                this._mapVisualizer.AddTrackPoint(trPnt);
            }
        }

        public void StartTrack(bool forceNewTrack)
        {
            // Clearing first means a failed lookup below leaves null, and control falls through to
            // creating a new track.
            RecordingTrack = null;

            // Resuming a track happens only when auto-continue is on and the caller did not force
            // a new track.
            if(!forceNewTrack && PluginProperties.TrackAutoContinue)
            {
                //Pokud není forceNewTrack a chceme navazovat na existující track, tak nejprve zkusíme najít předchozí track
                if (PluginProperties.RecordingTrackId.HasValue)
                {
                    // If the stored id no longer matches a track, the result is null and a new
                    // track is created below.
                    RecordingTrack = _dao.FindTrackById(PluginProperties.RecordingTrackId.Value);                   
                }
                else
                {
                    RecordingTrack = _dao.FindLastTrack();

                    if (RecordingTrack != null)
                        PluginProperties.RecordingTrackId = RecordingTrack.TrackId;
                }
            }

            // The extreme Min and Max values act as an empty bounding box for AddGPSPoint to
            // narrow.
            if (RecordingTrack == null)
            {
                //založím nový track
                RecordingTrack = new Track
                {
                    StartDate = DateTime.Now,
                    AverageSpeed = 0,
                    DistanceTraveled = 0,
                    Visible = true,
                    PntCount = 0,
                    MaxX = Single.MinValue,
                    MaxY = Single.MinValue,
                    MinX = Single.MaxValue,
                    MinY = Single.MaxValue,
                    Name = ""
                };

                // The track is persisted before its TrackId is copied into PluginProperties, so a
                // later auto-continue can find it; AllTracks must already be loaded at this point.
                _dao.AddTrack(RecordingTrack, true);
                AllTracks.Add(RecordingTrack);
                PluginProperties.RecordingTrackId = RecordingTrack.TrackId;
            }

            // Resetting these makes the first point of a resumed track add no distance from before
            // the pause.
            PreviousGPSCoord = null;
            LastGpsPointTime = DateTime.MinValue;

            RecordingTrack.Active = true;
            RecordingTrack.Visible = true;

            // The recording track also becomes the current track, and both setters raise
            // PropertyChanged.
            this.CurrentTrack = RecordingTrack;
        }

        /// <summary>
        /// Funkce zastaví nahrávání aktuálního trace nastaví jeho koncové datum
        /// </summary>
        public void EndTrack()
        {
            // Calling this while not recording does nothing.
            if (!IsRecording) return;
            
            RecordingTrack.EndDate = DateTime.Now;
            RecordingTrack.Active = false;
            RecordingTrack.Visible = false;

            // An empty track is deleted only when auto-continue is off. With auto-continue on, it
            // is kept and its id stays in PluginProperties, so the next StartTrack resumes it.
            if (!PluginProperties.TrackAutoContinue && RecordingTrack.PntCount == 0)
            {
                //Pokud by jeste nemel zadny trackpoint -> smazu
                DeleteTrack(RecordingTrack);
            }

            RecordingTrack = null;       
        }

        /// <summary>
        /// Removes the track from the context and saves before taking it out of AllTracks, so the
        /// list does not lose a track that was never deleted from storage.
        /// </summary>
        public void DeleteTrack(Track track)
        {
            _dao.Context.Tracks.Remove(track);
            _dao.SaveChanges();
            AllTracks.Remove(track);
        }

        public Track FindTrackById(int id)
        {
            return _dao.FindTrackById(id);
        }

        /// <summary>
        /// Provede restart aktualizaci trackU pro filtrovani
        /// </summary>
        public void Refresh()
        {
            AllTracks = GetAllTracks();
        }

        /// <summary>
        /// Stores a point on the track found by trackId, using the same projection as AddGPSPoint.
        /// Unlike AddGPSPoint, it leaves the track's statistics, PreviousGPSCoord and the map
        /// untouched.
        /// </summary>
        public bool AddTrackPoint(Coordinate coord, Double? altitude, Int32? cog, Int32? sog, DateTime? time, int trackId)
        {
            Boolean result = false;

            var pwgs84 = new TPointShape(coord.Longitude, coord.Latitude, 4326);
            var pjtsk = pwgs84.Project(102067);

            TrackPoint trPnt = new TrackPoint
            {
                PositionX = coord.Latitude,
                PositionY = coord.Longitude,
                PositionXJTSK = pjtsk.X,
                PositionYJTSK = pjtsk.Y,
                PositionZ = altitude,
                COG = cog,
                SOG = sog,
                PosDate = time
            };

            _dao.AddTrackPoint(_dao.FindTrackById(trackId), trPnt, true);
                      
            return result;
        }

        public void AddTrackEntry(Track track, TrackEntry trackEntry, bool checkDuplic)
        {       
            if (track == null) throw new ArgumentNullException("track", "track is not specified");
            if (trackEntry == null) throw new ArgumentNullException("trackEntry", "trackEntry is not specified");

            // An XJTSK of 0 is taken to mean the S-JTSK coordinates are not filled yet, so they
            // are computed from the WGS84 longitude and latitude.
            if (trackEntry.XJTSK == 0)
            {
                var pShp = new ThinkGeo.MapSuite.Core.PointShape(trackEntry.Longitude, trackEntry.Latitude);
                pShp.ProjectMe(4326, 102067);

                trackEntry.XJTSK = pShp.X;
                trackEntry.YJTSK = pShp.Y;
            }

            // The duplicate check compares only with the track's last entry using Equals; an equal
            // entry further back is still added.
            if (checkDuplic)
            {
                TrackEntry last = track.Entries.LastOrDefault();
                if (last == null || !trackEntry.Equals(last))
                {
                    track.Entries.Add(trackEntry);
                    _dao.SaveChanges();
                    _mapVisualizer.AddTrackEntry(trackEntry);
                }
                
            }
            else
            {
                track.Entries.Add(trackEntry);
                _dao.SaveChanges();
                _mapVisualizer.AddTrackEntry(trackEntry);
            }
        }

        /// <summary>
        /// Both the entry and its Track must be set, otherwise ArgumentNullException is thrown
        /// before the DAO or the map is touched.
        /// </summary>
        public void RemoveTrackEntry(TrackEntry trackEntry)
        {
            if (trackEntry == null) throw new ArgumentNullException("trackEntry", "trackEntry is not specified");
            if (trackEntry.Track == null) throw new ArgumentNullException("track", "track is not specified");

            _dao.RemoveTrackEntry(trackEntry);
            _mapVisualizer.RemoveTrackEntry(trackEntry);
        }

        public bool IsAutoEntriesEnabled { get { return _nearestPlaceSnapper.IsEnabled; } }

        /// <summary>
        /// Each model owns its own snapper, and IsAutoEntriesEnabled only reports that snapper's
        /// IsEnabled value.
        /// </summary>
        private NearestPlaceSnapper _nearestPlaceSnapper = new NearestPlaceSnapper();

        /// <summary>
        /// Builds an entry from the nearest place without adding it to any track; the caller passes
        /// it to AddTrackEntry. It returns null if either coordinate is NaN or no place is found.
        /// The Name has the form "name (id)", the TrackEntryId is the place id, and ArrivalTime is
        /// the local time taken before the query.
        /// </summary>
        public TrackEntry SnapToPlace(double latitude, double longitude)
        {
            var now = DateTime.Now;

            if (Double.IsNaN(latitude) || Double.IsNaN(longitude))
            {
                logger.Trace("Position unknown.");
                return null;
            }

            var res = _nearestPlaceSnapper.QueryNearest(latitude, longitude);
            if (res == null) return null;

            var newEntry = new TrackEntry()
            {
                TrackEntryId = res.Id,
                Name = string.Format("{0} ({1})", res.Name, res.Id),
                TrackEntryNotes = res.Notes,
                ArrivalTime = now,
                Latitude = res.Latitude,
                Longitude = res.Longitude
            };
            return newEntry;
        }

        #endregion
    }
}

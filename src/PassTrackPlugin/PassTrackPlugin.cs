/*
 * Records GPS fixes into track files of one JSON object per line, lists the saved tracks, and
 * draws a thinned set of the shown track's points on the map. NotifyEvent puts events on a
 * blocking queue, and a background loop turns each "gps:position" fix into ActualTrackPoint. While
 * recording, that loop hands the fix to AddTrackPoint on the dispatcher thread, which filters it
 * by distance, time and day, then stores it in memory, in the file and in the track list. Entry
 * points go to a companion ".TE" file. IsActualDisplayed picks between the active log and a track
 * loaded from file, and ShowActualPoint copies the visible points of that track into the model
 * that MapVisualizer draws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;
using GisCore;
using GisCore.Collections;
using GisCore.PluginInterfaces;
using GisCore.Utils;
using GisCore.WPF;
using NLog;
using Newtonsoft.Json;
using PassTrackPlugin.Convertors;
using PassTrackPlugin.Graphics;
using PassTrackPlugin.MenuItems;
using PassTrackPlugin.Model;
using PassTrackPlugin.Windows;
using Telerik.Windows.Controls;

namespace PassTrackPlugin
{
    /// <summary>
    /// Exported so the host composes it and fills the four [Import] fields, which every method
    /// below uses without checking.
    /// </summary>
    [Export]
    public class PassTrackPlugin : SinglePlugin, INotifyPropertyChanged
    {
        #region Metods

        protected override void Dispose(bool disposing)
        {
        }

        //срабатывает сразу после подключения плагина
        public override void OnImportsSatisfied()
        {
            // Starts the queue consumer at once; WorkerDoWork loops on it until cancellation is
            // requested.
            _bgWorker = new BackgroundWorker();
            _bgWorker.WorkerSupportsCancellation = true;
            _bgWorker.DoWork += WorkerDoWork;
            _bgWorker.RunWorkerAsync();

            //регистрация событий globexplorer
            _eventManager.RegisterEvent(this, GpsPositionMsg);

            // Created idle. _addAllTracksWorker is started by LoadOnlyFirstLastTracks,
            // _displayTrackWorker is replaced on each DisplayTrackLog, and _worker is cancelled
            // and restarted by RenameTrack.
            _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _addAllTracksWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _displayTrackWorker = new BackgroundWorker { WorkerSupportsCancellation = true };

            // These fields are built here, before Initialized, because LoadOnlyFirstLastTracks,
            // the commands and AddTrackPoint all read them, and Initialized sets
            // ActualPassTrack.Name.
            _allTracks = new DispatchingObservableCollection<PassTrackModel>();
            _dictionary = new Dictionary<string, string>();
            _actualPassTrack = new PassTrackModel();
            _actualPassTrackFromFile = new PassTrackModel();
            // Set on the field, so no change notification is raised for the starting value.
            _isRecording = false;

            PassTrackProxy.PassTrackStaticInstace = this;
        }

        //срабатывает после зобрузки вcех плагинов
        public override void Initialized()
        {
            // _passTrackModel holds only the points currently drawn. MapVisualizer gets this same
            // instance, so ShowActualPoint changes the map by adding to and removing from its
            // HandledPoints.
            _passTrackModel = new PassTrackModel();
            _mapVisualizer = new MapVisualizer(_mapWindow, _passTrackModel);

            // The controls are wired first, then the track list starts loading on a worker, and
            // the info window is built before the click handler that opens it is attached.
            InitializeControls();
            LoadOnlyFirstLastTracks();
            CreateInfoMapWindow();

            // A click on a drawn point opens the info window, and each extent change thins the
            // drawn points again.
            _mapVisualizer.TrackPointGraphicsLayer.MouseLeftButtonDown += TrackPointGraphicsLayer_MouseLeftButtonDown;
            _mapWindow.MapExtentChanged += _mapWindow_MapExtentChanged;
            // The active log name comes from the stored properties. A non-null name also enables
            // RecordTrackCommand.
            ActualPassTrack.Name = _properties.CurrentTrackLog;
        }

        private void InitializeControls()
        {
            // Ties the ribbon toggle button to RecordTrackCommand, so each press flips IsRecording
            // through RecordTrack.
            var recordPassTrackRibbonToggleButton = (_controlManager.GetMenuControl(typeof(RecordPassTrackRibbonToggleButton))) as RecordPassTrackRibbonToggleButton;
            (recordPassTrackRibbonToggleButton.Control as RadRibbonToggleButton).Command = RecordTrackCommand;
        }

        //методы для общения с другими плагинами
        public override void NotifyEvent(IPluginInfo sender, PluginEvent e)
        {
            //Exceptions
            if (e == null) throw new ArgumentException("PluginEvent can't be null");
            //add event to queue
            _queue.Add(e);
        }

        //заголовок плагина в меню Okna
        public override string Title
        {
            get { return "Záznam trasy"; }
        }

        #region Worker

        /// <summary>
        /// Runs on the background thread for the whole life of the plugin. It takes events in
        /// arrival order and passes only "gps:position" events to ProcessNotifyEvent. A failing
        /// event is logged and skipped, so the loop keeps going.
        /// </summary>
        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            // The loop needs the BackgroundWorker itself to poll CancellationPending, so it cannot
            // run with any other sender.
            if (worker == null)
            {
                Logger.Fatal("Method has been called unexpectally");
                return;
            }

            while (!worker.CancellationPending)
            {
                PluginEvent pluginEvent;
                // The one-second timeout lets the loop check CancellationPending again even when
                // no events arrive.
                if (!_queue.TryTake(out pluginEvent, 1000)) continue;
                // Other event names are dropped here, before ProcessNotifyEvent could throw
                // "Unhandled event" for them.
                if (pluginEvent.Name != "gps:position") continue;
                // A missing "longitude", "latitude" or "gpstime" key, or a value of another type,
                // fails a cast in ProcessNotifyEvent and lands in this catch.
                try
                {
                    ProcessNotifyEvent(pluginEvent);
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("Event processing failed: {0}", pluginEvent.Name), ex);
                }
            }
        }

        /// <summary>
        /// Runs on the background thread. A position counts only when "fix" is present and true.
        /// Longitude, latitude and gpstime are required. Speed and course are optional and become
        /// NaN when absent.
        /// </summary>
        private void ProcessNotifyEvent(PluginEvent pluginEvent)
        {
            switch (pluginEvent.Name)
            {
                case GpsPositionMsg:

                    bool fix = false;
                    // With no "fix" key the event is treated as having no fix, and
                    // ActualTrackPoint keeps its previous value.
                    if (pluginEvent.Data.ContainsKey("fix")) fix = (bool)pluginEvent.Data["fix"];

                    if (fix)
                    {
                        // MapPoint takes longitude as X and latitude as Y, so PositionX is
                        // longitude and PositionY is latitude everywhere in this class.
                        var mapPoint = new MapPoint((double)pluginEvent.Data["longitude"], (double)pluginEvent.Data["latitude"]);
                        // Speed and course are stored as received. The info window later treats
                        // Sog as knots.
                        double sog = pluginEvent.Data.ContainsKey("speed") ? (double)pluginEvent.Data["speed"] : double.NaN;
                        double cog = pluginEvent.Data.ContainsKey("course") ? (double)pluginEvent.Data["course"] : double.NaN;
                        var gpstime = (DateTime)pluginEvent.Data["gpstime"];

                        // Replaced on every fix, even when not recording, so AddTrackEntryPoint
                        // always places an entry point at the latest known position.
                        ActualTrackPoint = new TrackPoint
                        {
                            PositionX = mapPoint.X,
                            PositionY = mapPoint.Y,
                            PosDate = gpstime,
                            Cog = cog,
                            Sog = sog,
                            PointType = PassTrackModel.PointType.TrackPoint
                        };

                        // Only while recording does a fix go into the track. Dispatcher.Invoke is
                        // synchronous, so this worker waits until AddTrackPoint finishes, and
                        // fixes are added one at a time in arrival order.
                        if (IsRecording)
                        {
                            // The point lists are drawn and changed on the UI thread, so the fix is
                            // added there too.
                            _dispatcher.Invoke(AddTrackPoint);
                        }
                    }

                    // A handled "gps:position" event leaves the method here, whether it had a fix
                    // or not.
                    return;
            }

            // Reached only for event names other than "gps:position".
            throw new PluginEventException("Unhandled event");
        }

        #endregion

        #region Commands - MapVizualization in track map (MapWindow)

        /// <summary>
        /// zobrazeni trasy, ktera je vybrana ze ze seznamu tras
        /// </summary>
        private void DisplayTrackLog()
        {
            // Shows the track selected in the list. On the UI thread it hides the point layer and
            // sets both busy flags. A worker then either redraws the active log or loads the track
            // file and its ".TE" file into ActualPassTrackFromFile. The completion handler shows
            // the layer again and clears the busy flags.
            Logger.Debug("started - display all track and entry point");
            _mapWindow.IsBusy = true;
            _trackManagerWindow.IsBusyIndicator.IsBusy = true;
            _mapWindow.VisibilityLayer(_mapVisualizer.TrackPointGraphicsLayer.ID, false);
            // Read on the UI thread before the worker starts; the DoWork lambda captures this
            // value.
            var selPassTrack = _trackManagerWindow.TracksDataGrid.SelectedItem as PassTrackModel;

            // Each display gets its own worker, so the handlers of earlier selections do not run again.
            _displayTrackWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _displayTrackWorker.DoWork += (o, ea) =>
                {
                    // The old entry loses its selected mark here, and the new one gets it only
                    // after its points are loaded.
                    var currentSelectedPassTrack = _allTracks.FirstOrDefault(a => a.IsSelected);
                    if (currentSelectedPassTrack != null) currentSelectedPassTrack.IsSelected = false;

                    // Null when the selected row is not a PassTrackModel. The completion handler
                    // still runs and resets the busy flags.
                    if (selPassTrack == null) return;
                    // The active log is recognised by name. Setting IsActualDisplayed to true also
                    // empties ActualPassTrackFromFile through its setter.
                    IsActualDisplayed = _properties.CurrentTrackLog == selPassTrack.Name;

                    if (IsActualDisplayed)
                    {
                        ShowActualPoint(true);
                    }
                    else
                    {
                        // The same ActualPassTrackFromFile instance is reused: it is emptied, then
                        // filled from the track file, then from the ".TE" file. Track points
                        // therefore come first and entry points after.
                        ActualPassTrackFromFile.HandledPoints.Clear();
                        ActualPassTrackFromFile.Name = selPassTrack.Name;

                        // The path is built by plain string concatenation, so PathToTrack must end
                        // with a directory separator. A missing or broken file gives an empty or
                        // partial model instead of an exception.
                        var src = JsonDeserializeObject(_properties.PathToTrack + selPassTrack.Name);
                        for (int i = 0; i < src.HandledPoints.Count; i++)
                        {
                            ActualPassTrackFromFile.HandledPoints.Add(src.HandledPoints[i]);
                        }

                        // A track with no ".TE" file loads with no entry points, because
                        // JsonDeserializeObject returns an empty model.
                        var sourceEntry = JsonDeserializeObject(_properties.PathToTrack + selPassTrack.Name + ".TE");
                        for (int i = 0; i < sourceEntry.HandledPoints.Count; i++)
                        {
                            ActualPassTrackFromFile.HandledPoints.Add(sourceEntry.HandledPoints[i]);
                        }
                        // Passing true empties the drawn set first, so no point of the previous
                        // track stays on the map.
                        ShowActualPoint(true);
                    }
                    // EntriesPassTrackModel is computed on every read, so this notification makes
                    // listeners read the entry points of the newly shown track.
                    PropertyChanged.Raise(() => EntriesPassTrackModel);
                    selPassTrack.IsSelected = true;
                };
            // BackgroundWorker runs this handler after DoWork even when DoWork returned early or
            // threw, so the layer and the busy flags are always restored.
            _displayTrackWorker.RunWorkerCompleted += (o, ea) =>
                                                          {
                                                              _mapWindow.VisibilityLayer(_mapVisualizer.TrackPointGraphicsLayer.ID, true);
                                                              _mapWindow.IsBusy = false;

                                                              _trackManagerWindow.IsBusyIndicator.IsBusy = false;
                                                              Logger.Debug("Ended");
                                                          };
            _displayTrackWorker.RunWorkerAsync();
        }

        /// <summary>
        /// vytvoreni aktualni trasy
        /// </summary>
        private void CreateNewPassTrack(string currentTrackLog)
        {
            // Either derives the next log name from currentTrackLog or, when it is null or empty,
            // uses NewTrackName as typed. It then adds a new empty active log, unless a listed
            // track already has that name.
            Logger.Debug("started");
            int i;

            if (!string.IsNullOrEmpty(currentTrackLog))
            {
                // The name's numeric tail is raised by one, using the last three, two or one
                // characters. "Trasa105" becomes "Trasa106". "Trasa12" fails on "a12", then
                // matches "12" and becomes "Trasa13". "Trasa9" becomes "Trasa10". "Trasa" becomes
                // "Trasa1". "Trasa099" parses as 99 (below 100), so the two-digit branch gives
                // "Trasa0" + "100", which is "Trasa0100".
                if (int.TryParse(currentTrackLog.Substring(currentTrackLog.Length - 3), out i) && i >= 100)
                {
                    NewTrackName = currentTrackLog.Substring(0, currentTrackLog.Length - 3);
                    NewTrackName = NewTrackName + (i + 1).ToString();
                }
                else if (int.TryParse(currentTrackLog.Substring(currentTrackLog.Length - 2), out i) && i >= 10)
                {
                    NewTrackName = currentTrackLog.Substring(0, currentTrackLog.Length - 2);
                    NewTrackName = NewTrackName + (i + 1).ToString();
                }
                else if (int.TryParse(currentTrackLog.Substring(currentTrackLog.Length - 1), out i))
                {
                    NewTrackName = currentTrackLog.Substring(0, currentTrackLog.Length - 1);
                    NewTrackName = NewTrackName + (i + 1).ToString();
                }
                else
                {
                    NewTrackName = currentTrackLog + "1";
                }
            }

            // Clears the list's selected mark before the new log takes it.
            var currentSelectedPassTrack = _allTracks.FirstOrDefault(a => a.IsSelected);
            if (currentSelectedPassTrack != null) currentSelectedPassTrack.IsSelected = false;

            // The folder is created now, so the first point and entry-point appends for the new
            // log have somewhere to go.
            if (!Directory.Exists(_properties.PathToTrack))
            {
                Directory.CreateDirectory(_properties.PathToTrack);
            }

            // Names are checked only against the listed tracks, not against files on disk.
            PassTrackModel tempPassTrackModel = _allTracks.FirstOrDefault(t => t.Name == NewTrackName);
            if (tempPassTrackModel == null)
            {
                // A fresh model replaces ActualPassTrack. The previous log's points leave memory
                // but stay in its file, since every kept point was appended there.
                ActualPassTrack = new PassTrackModel();
                ActualPassTrack.HandledPoints.Clear();
                ActualPassTrack.Name = NewTrackName;
                // Shows the new log as current, which also empties any track loaded from file.
                IsActualDisplayed = true;
                ActualPassTrack.IsSelected = true;
                // The new log is listed before it has a file. AddTrackPoint finds it by name and
                // fills its dates and distance from its first stored point.
                _allTracks.Add(ActualPassTrack);

                // Switching CurrentTrackLog makes this the log that RecordTrack reloads,
                // DeletePassTrack and RenameTrack protect, and DisplayTrackLog treats as current.
                _properties.CurrentTrackLog = ActualPassTrack.Name;
                ShowActualPoint(true);
            }
            else
            {
                // On a duplicate name nothing changes: ActualPassTrack and CurrentTrackLog stay as
                // they were.
                SendNotify("W", string.Format("Trasa s názvem {0} již existuje.", NewTrackName));
                MessageBoxHelper.ShowInfoMB(string.Format("Trasa s názvem {0} již existuje.", NewTrackName), "Chyba");
            }

            Logger.Debug("Ended");
        }

        /// <summary>
        /// odstraneni trasy
        /// </summary>
        private void DeletePassTrack()
        {
            // DeletePassTrackCommand runs only with a selected row, which is cast here to the
            // track to delete.
            Logger.Debug("started");
            var selPassTrack = _trackManagerWindow.TracksDataGrid.SelectedItem as PassTrackModel;
            // The track that is currently on the map, and the active log that fixes are written
            // to, cannot be deleted.
            if (selPassTrack.Name == _passTrackModel.Name || selPassTrack.Name == _properties.CurrentTrackLog)
            {
                SendNotify("I", string.Format("Trasa s názvem {0} momentálně nelze odstranit protože je aktivní.", selPassTrack.Name));
                MessageBoxHelper.ShowInfoMB(string.Format("Trasa s názvem {0} momentálně nelze odstranit protože je aktivní.", selPassTrack.Name), "Chyba");
            }
            else
            {
                // The track file and its ".TE" entry point file go together, as RenameTrack keeps them.
                File.Delete(_properties.PathToTrack + selPassTrack.Name);
                // File.Delete does nothing for a missing file, so a track that never got entry
                // points is deleted without error.
                File.Delete(_properties.PathToTrack + selPassTrack.Name + ".TE");
                // The list entry is removed only after both files are deleted.
                _allTracks.Remove(selPassTrack);
                Logger.Debug("Ended");
            }
        }

        #endregion

        #region Commands - MapVizualization in track (track window or NavigatorPas menu)

        /// <summary>
        /// zaznam aktualni trasy
        /// </summary>
        private void RecordTrack()
        {
            // Toggles recording. ProcessNotifyEvent reads IsRecording on the background thread, so
            // the next fix after this toggle goes to AddTrackPoint or is ignored.
            Logger.Debug("started - start record pass track");
            IsRecording = !IsRecording;
            if (IsRecording)
            {
                // When recording starts, points already saved for the current log, and its entry
                // points from the ".TE" file, are reloaded, so new fixes continue that file instead
                // of replacing it, and a rewrite of the ".TE" keeps the saved entry points.
                if (File.Exists(_properties.PathToTrack + _properties.CurrentTrackLog))
                {
                    // If no file exists yet for the current log, ActualPassTrack keeps whatever it
                    // already holds in memory.
                    ActualPassTrack.HandledPoints.Clear();
                    var src = JsonDeserializeObject(_properties.PathToTrack + _properties.CurrentTrackLog);
                    ActualPassTrack.Name = _properties.CurrentTrackLog;
                    foreach (var trackPoint in src.HandledPoints)
                    {
                        ActualPassTrack.HandledPoints.Add(trackPoint);
                    }
                    foreach (var entryPoint in JsonDeserializeObject(_properties.PathToTrack + _properties.CurrentTrackLog + ".TE").HandledPoints)
                    {
                        ActualPassTrack.HandledPoints.Add(entryPoint);
                    }
                    // Shows the active log, which also empties any track loaded from file.
                    IsActualDisplayed = true;
                    PropertyChanged.Raise(() => EntriesPassTrackModel);
                    ShowActualPoint(true);
                }
                // Both the start and the stop of recording are reported to other plugins as "I"
                // notifications.
                SendNotify("I", "Záznam trasy spuštěn.");
            }
            else
            {
                SendNotify("I", "Záznam trasy ukončen.");
            }

            Logger.Debug("Ended");
        }

        /// <summary>
        /// vycentrovani mapy na vybrany entrypoint
        /// </summary>
        private void CenterToEntryPoint()
        {
            // Centres the map on the selected entry point's longitude and latitude. A row that is
            // not a TrackPoint does nothing.
            Logger.Debug("started");
            var selEntry = _trackManagerWindow.EntryPointDataGrid.SelectedItem as TrackPoint;
            if (selEntry != null)
            {
                _mapWindow.ZoomTo(selEntry.PositionX, selEntry.PositionY, 0);
            }
            Logger.Debug("Ended");
        }

        #endregion

        #region Commands - Add and delete EntryPoint (handled with aktual pass track and track window)

        /// <summary>
        /// pridani globalniho orientacniho bodu
        /// </summary>
        private void AddTrackEntryPoint()
        {
            // Creates an entry point at the last known fix with the typed description. It is added
            // to ActualPassTrack even when another track is shown, and appended as one line to
            // that log's ".TE" file.
            Logger.Debug("started - add new entry point to track, convert to json format and save entry point to files");
            // ActualTrackPoint stays null until the first event with a true "fix" arrives.
            if (ActualTrackPoint == null)
            {
                SendNotify("E", "Nejsou známa aktualní data z GPS");
                MessageBoxHelper.ShowInfoMB("Nejsou známa aktualní data z GPS", "Chyba");
            }
            else
            {
                // Copies only the time and position. Speed and course are not set, and the info
                // window shows the note instead of speed and course for entry points.
                var entryPoint = new TrackPoint
                {
                    Description = NewDescription,
                    PosDate = ActualTrackPoint.PosDate,
                    PositionX = ActualTrackPoint.PositionX,
                    PositionY = ActualTrackPoint.PositionY,
                    PointType = PassTrackModel.PointType.EntryPoint
                };
                ActualPassTrack.HandledPoints.Add(entryPoint);

                PropertyChanged.Raise(() => EntriesPassTrackModel);

                // Appending creates the ".TE" file if it does not exist yet.
                JsonSerializeObject(entryPoint, _properties.PathToTrack + ActualPassTrack.Name + ".TE");
                // The drawn set is updated without clearing, and only when the active log is the
                // one shown.
                if (IsActualDisplayed) ShowActualPoint(false);


                Logger.Debug("Ended");
            }
        }

        /// <summary>
        /// odstraneni globalniho orientacniho bodu
        /// </summary>
        private void DeleteEntryPoint()
        {
            // Removes the selected entry point from the shown track and from the drawn set, then
            // rebuilds that track's ".TE" file from the entry points still in memory.
            Logger.Debug("started - delete selected entry point (delete exist file with entry point, create new files without entry point)");
            if (IsActualDisplayed)
            {
                var sel = _trackManagerWindow.EntryPointDataGrid.SelectedItem as TrackPoint;
                // The same selected object is removed from both the full track and the drawn
                // subset, so the map and the grid agree.
                ActualPassTrack.HandledPoints.Remove(sel);
                _passTrackModel.HandledPoints.Remove(sel);
                PropertyChanged.Raise(() => EntriesPassTrackModel);

                // The file is deleted, then each remaining entry point is appended in list order.
                // With two entry points left the new file has two lines, and with none left no
                // ".TE" file remains.
                File.Delete(_properties.PathToTrack + ActualPassTrack.Name + ".TE");
                foreach (var entryPoint in ActualPassTrack.HandledPoints.Where(p => p.PointType == PassTrackModel.PointType.EntryPoint))
                {
                    JsonSerializeObject(entryPoint, _properties.PathToTrack + ActualPassTrack.Name + ".TE");
                }
            }
            else
            {
                // Same steps for a track loaded from file, whose ".TE" file is named after
                // ActualPassTrackFromFile.
                var sel = _trackManagerWindow.EntryPointDataGrid.SelectedItem as TrackPoint;
                ActualPassTrackFromFile.HandledPoints.Remove(sel);
                _passTrackModel.HandledPoints.Remove(sel);
                PropertyChanged.Raise(() => EntriesPassTrackModel);

                File.Delete(_properties.PathToTrack + ActualPassTrackFromFile.Name + ".TE");
                foreach (var entryPoint in ActualPassTrackFromFile.HandledPoints.Where(p => p.PointType == PassTrackModel.PointType.EntryPoint))
                {
                    JsonSerializeObject(entryPoint, _properties.PathToTrack + ActualPassTrackFromFile.Name + ".TE");
                }
            }

            Logger.Debug("Ended");
        }

        #endregion

        #region showActualPoints

        /// <summary>
        /// Raises a "Notification" event to other plugins with a one-letter type ("I", "W" or "E"
        /// in this class) and the text.
        /// </summary>
        private void SendNotify(string type, string text)
        {
            var pluginEvent = new PluginEvent("Notification");
            pluginEvent.Data.Add("type", type);
            pluginEvent.Data.Add("text", text);
            _eventManager.RaiseEvent(this, pluginEvent);
        }

        /// <summary>
        /// Fills _passTrackModel with the shown track's points that lie in ActualExtent, thinned to
        /// about 100. With clearVisible false the current drawn set is kept and only corrected, so
        /// unchanged points stay on the map.
        /// </summary>
        private void ShowActualPoint(bool clearVisible)
        {
            // True is used when the shown track changes; false for a new fix, a new entry point or
            // an extent change.
            if (clearVisible) _passTrackModel.HandledPoints.Clear();
            // The drawn track's name is what DeletePassTrack guards.
            _passTrackModel.Name = IsActualDisplayed ? ActualPassTrack.Name : ActualPassTrackFromFile.Name;
            // The shown track is the active log when IsActualDisplayed is true, otherwise the
            // track loaded from file.
            if (IsActualDisplayed)
            {
                //Filtrovani bodu podle extentu mapy
                var countItem = ActualPassTrack.HandledPoints.Count(p => new MapPoint(p.PositionX, p.PositionY).Extent.Intersects(ActualExtent));

                // The stride m is the in-extent count divided by 100, rounded up. With 250 points
                // in view m is 3; with 100 it is 1; with 101 it is 2; with none it is 1. Because i
                // counts over the whole list, the number kept depends on where the in-view points
                // fall.
                var m = countItem > 0 ? (int)Math.Ceiling((countItem / (double)100)) : 1;

                // This loop visits every index and uses the i % m test to pick which points stay
                // drawn, so points drawn before a change of m or of the extent are removed.
                for (int i = 0; i < ActualPassTrack.HandledPoints.Count; i++)
                {
                    // The Contains check stops a point from being added twice. The second test
                    // removes any point that left the view or is now off the stride; removing an
                    // absent point changes nothing.
                    var trackPoint = ActualPassTrack.HandledPoints[i];
                    //map point is not selected
                    if (!_passTrackModel.HandledPoints.Contains(trackPoint) && new MapPoint(trackPoint.PositionX, trackPoint.PositionY).Extent.Intersects(ActualExtent) && i % m == 0) _passTrackModel.HandledPoints.Add(trackPoint);
                    //map point is selected
                    if (!new MapPoint(trackPoint.PositionX, trackPoint.PositionY).Extent.Intersects(ActualExtent) || i % m != 0) _passTrackModel.HandledPoints.Remove(trackPoint);
                }
            }
            else
            {
                //Filtrovani bodu podle extentu mapy
                var countItem = ActualPassTrackFromFile.HandledPoints.Count(p => new MapPoint(p.PositionX, p.PositionY).Extent.Intersects(ActualExtent));

                // Same stride rule as for the active log: ceil(count / 100), or 1 when no point is
                // in view.
                var m = countItem > 0 ? (int)Math.Ceiling((countItem / (double)100)) : 1;

                // Mirrors the loop above for the track loaded from file, with the same add and
                // remove tests.
                for (int i = 0; i < ActualPassTrackFromFile.HandledPoints.Count; i++)
                {
                    var trackPoint = ActualPassTrackFromFile.HandledPoints[i];
                    //map point is not selected
                    if (!_passTrackModel.HandledPoints.Contains(trackPoint) && new MapPoint(trackPoint.PositionX, trackPoint.PositionY).Extent.Intersects(ActualExtent) && i % m == 0) _passTrackModel.HandledPoints.Add(trackPoint);
                    //map point is selected
                    if (!new MapPoint(trackPoint.PositionX, trackPoint.PositionY).Extent.Intersects(ActualExtent) || i % m != 0) _passTrackModel.HandledPoints.Remove(trackPoint);
                }
            }

        }

        #endregion

        #region serializeDeserializeJson

        /// <summary>
        /// Appends the object as one JSON line. Track and ".TE" files are read back line by line by
        /// JsonDeserializeObject and LoadOnlyFirstLastTracks.
        /// </summary>
        public void JsonSerializeObject(object objectToSerialize, string fileName)
        {
            Logger.Debug("Started - object to json format and save to file");
            // A null object throws before any file is touched.
            if (objectToSerialize == null) throw new ArgumentNullException("objectToSerialize");
            // Creates PathToTrack, not the folder of fileName; the two are the same for every call
            // in this class.
            if (!Directory.Exists(_properties.PathToTrack))
            {
                Directory.CreateDirectory(_properties.PathToTrack);
            }

            string serializedJson = JsonConvert.SerializeObject(objectToSerialize);
            // Append mode creates a missing file. Each call opens and closes the file, so a point
            // is written out once the writer is disposed.
            using (var file = new StreamWriter(fileName, true))
            {
                file.WriteLine(serializedJson);
            }
            Logger.Debug("Ended");
        }

        /// <summary>
        /// Reads each line of the file as a TrackPoint into a new PassTrackModel. Any failure is
        /// logged and the points read so far are returned.
        /// </summary>
        public PassTrackModel JsonDeserializeObject(string fileName)
        {
            Logger.Debug("Started - json format to objeckt from file");
            PassTrackModel passTrack = new PassTrackModel();

            try
            {
                using (var sr = new StreamReader(fileName, true))
                {
                    string line;
                    // Reads one line per point, matching the one-object-per-line format that
                    // JsonSerializeObject writes.
                    while ((line = sr.ReadLine()) != null)
                    {
                        var deserializedTrackPoint = JsonConvert.DeserializeObject<TrackPoint>(line);
                        passTrack.HandledPoints.Add(deserializedTrackPoint);

                        PropertyChanged.Raise(() => EntriesPassTrackModel);
                    }
                }
            }
            catch (Exception exc)
            {
                // A missing file gives an empty model. A file whose third line is broken gives a
                // model holding its first two points.
                Logger.Fatal(exc.Message);
            }
            Logger.Debug("Ended");
            return passTrack;
        }

        #endregion

        /// <summary>
        /// cteni vsech tracku ze slozky - jen zacatek a konec + nazev + vzdalenost
        /// </summary>
        private void LoadOnlyFirstLastTracks()
        {
            // Lists every track file in PathToTrack on a worker, reading only its first and last
            // lines. The start and end times, the duration and the distance come from those two
            // points, and ".TE" files are skipped.
            Logger.Debug("started - read all track from file");
            _trackManagerWindow.IsBusyIndicator.IsBusy = true;
            // Handlers are added to the one _addAllTracksWorker. This method is called once, from
            // Initialized.
            _addAllTracksWorker.DoWork += (o, ea) =>
                                              {
                                                  // The list is emptied and refilled on the worker
                                                  // thread.
                                                  _allTracks.Clear();

                                                  try
                                                  {
                                                      DirectoryInfo dir = new DirectoryInfo(_properties.PathToTrack);
                                                      // With no track folder the list simply stays empty.
                                                      if (!dir.Exists) return;
                                                      foreach (var file in dir.GetFiles())
                                                      {
                                                          // ".TE" files hold entry points and are read only
                                                          // together with their track.
                                                          if (file.Name.EndsWith(".TE")) continue;

                                                          // The first line comes from a lazy read, while the
                                                          // last line needs the whole file read.
                                                          var firstLineString = File.ReadLines(file.FullName).FirstOrDefault();
                                                          var sourceFirstPosition =
                                                              JsonConvert.DeserializeObject<TrackPoint>(firstLineString);

                                                          var lastLineString = File.ReadAllLines(file.FullName).LastOrDefault();
                                                          var sourceLastPosition =
                                                              JsonConvert.DeserializeObject<TrackPoint>(lastLineString);

                                                          if (sourceFirstPosition == sourceLastPosition) continue;
                                                          PassTrackModel passTrackModel = new PassTrackModel
                                                                              {
                                                                                  Name = file.Name,
                                                                                  StartDateTime = sourceFirstPosition.PosDate,
                                                                                  EndDateTime = sourceLastPosition.PosDate,
                                                                                  Duration =
                                                                                      sourceLastPosition.PosDate - sourceFirstPosition.PosDate,
                                                                                  Distance = sourceLastPosition.LastDistance
                                                                              };
                                                          _allTracks.Add(passTrackModel);
                                                      }
                                                  }
                                                  catch (Exception exc)
                                                  {
                                                      // A failure on any file stops the loop: files after
                                                      // it are not listed, while tracks already added
                                                      // stay.
                                                      Logger.Fatal(exc.Message, exc.StackTrace);
                                                      SendNotify("E", "Soubor s daty obsahující informace o trase byl poškozen.");
                                                      MessageBoxHelper.ShowErrorMB("Soubor s daty obsahující informace o trase byl poškozen.", "Nelze načíst");
                                                  }
                                              };
            // Clears the busy indicator however DoWork ended.
            _addAllTracksWorker.RunWorkerCompleted += (o, ea) =>
                                                          {
                                                              _trackManagerWindow.IsBusyIndicator.IsBusy = false;
                                                              Logger.Debug("Ended");
                                                          };
            _addAllTracksWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Wraps both positions in Coordinate objects and returns Coordinate.Distance between them.
        /// Callers pass longitude as X and latitude as Y.
        /// </summary>
        private double GetLastDistance(double lonFirst, double latFirst, double lonLast, double latLast)
        {
            Coordinate coordFirst = new Coordinate(lonFirst, latFirst);
            Coordinate coordLast = new Coordinate(lonLast, latLast);
            return coordFirst.Distance(coordLast);
        }

        #region AddTrackPoint + Notification

        /// <summary>
        /// Runs on the dispatcher thread. The first fix of a log is always kept. Otherwise a fix is
        /// dropped if it moved less than DistanceLog. On a new day or past 50,000 points a new log
        /// is started instead. It is also dropped if less than TimeLog seconds have passed. A kept
        /// fix is drawn, appended to the file and used to update the track's list entry.
        /// </summary>
        private void AddTrackPoint()
        {
            //vyhledani posledniho bodu trasy v listu
            Logger.Debug("Started Add Track Point");
            if (ActualTrackPoint != null)
            {


                // Distance and time are measured against the last kept track point; entry points in
                // the same list are passed over.
                var lastTrackPoint = ActualPassTrack.HandledPoints.LastOrDefault(p => p.PointType == PassTrackModel.PointType.TrackPoint);
                if (lastTrackPoint != null)
                {
                    // The running total is copied from the last kept point, then this step is
                    // added. Example: a total of 1200 plus a step of 15 gives 1215.
                    ActualTrackPoint.LastDistance = lastTrackPoint.LastDistance;

                    //vypocet vzdalenosti od posledniho bodu (metry)
                    var lastDistance = GetLastDistance(lastTrackPoint.PositionX, lastTrackPoint.PositionY, ActualTrackPoint.PositionX, ActualTrackPoint.PositionY);
                    ActualTrackPoint.LastDistance += lastDistance;

                    // A dropped fix is not stored, so the next fix is measured from the same kept
                    // point. Small moves therefore add up until one passes DistanceLog.
                    if (lastDistance < _properties.DistanceLog) return;
                    //vypocet mezi casu od posledniho bodu (sekuny)
                    TimeSpan? lastSecond = ActualTrackPoint.PosDate - lastTrackPoint.PosDate;

                    // A new calendar day, compared by DayOfYear, or more than 50,000 points in
                    // memory ends this log. CreateNewPassTrack starts the next name, and this fix
                    // is not stored.
                    if (ActualTrackPoint.PosDate.Value.DayOfYear != lastTrackPoint.PosDate.Value.DayOfYear || ActualPassTrack.HandledPoints.Count > 50000)
                    {
                        CreateNewPassTrack(_properties.CurrentTrackLog);
                        return;
                    }
                    //jestli od posledniho posilaneho bodu neubehlo dostatecne casu, tak vrat point
                    if (lastSecond.Value.TotalSeconds < _properties.TimeLog) return;
                }

                // Stored in memory before it is drawn and written, so ShowActualPoint can already
                // include it.
                ActualPassTrack.HandledPoints.Add(ActualTrackPoint);

                if (IsActualDisplayed)
                {
                    ShowActualPoint(false);
                }

                //prevod do JSON formatu a ulozeni do souboru
                JsonSerializeObject(ActualTrackPoint, _properties.PathToTrack + ActualPassTrack.Name);

                // The list entry for the active log is found by name to refresh its summary.
                var update = _allTracks.FirstOrDefault(t => t.Name == ActualPassTrack.Name);
                // A log that had no file when the list was read joins the list with its first
                // point, as CreateNewPassTrack lists a new one.
                if (update == null)
                {
                    update = ActualPassTrack;
                    _allTracks.Add(update);
                }
                // Only the first stored point sets the start time; every stored point moves the
                // end time.
                if (update.StartDateTime == null)
                {
                    update.StartDateTime = ActualTrackPoint.PosDate;
                }
                update.EndDateTime = ActualTrackPoint.PosDate;
                // Duration is the end time minus the first stored time, and Distance is the
                // running total of the newest point.
                update.Duration = ActualTrackPoint.PosDate - update.StartDateTime;
                update.Distance = ActualTrackPoint.LastDistance;

            }
        }

        #endregion

        #region DataGrid - Renaming, updating

        public void RenameTrack(string newName, string oldName, FrameworkElement editingElement)
        {
            // Renames a track in the list and moves its track and ".TE" files. The rename is
            // refused when the name is unchanged, when a file with the new name exists, or when
            // the track is the active log; in each case the edited text box goes back to the old
            // name.
            Logger.Debug("started - rename selected pass track and rename files with json data");
            _worker.CancelAsync();

            // The clash check looks at files on disk, not at the list.
            if (newName == oldName || File.Exists(_properties.PathToTrack + newName))
            {
                SendNotify("I", string.Format("Název {0} již existuje.", newName));
                MessageBoxHelper.ShowInfoMB(string.Format("Název {0} již existuje.", newName), "Nelze přejmenovat");
                var txtBox = editingElement as System.Windows.Controls.TextBox;
                if (txtBox != null) txtBox.Text = oldName;
                return;
            }
            
            // The active log cannot be renamed, because fixes are still being appended under its
            // current name.
            if (oldName == _properties.CurrentTrackLog)
            {
                SendNotify("I", "Nelze změnit název aktivní trasy");
                MessageBoxHelper.ShowInfoMB("Nelze změnit název aktivní trasy", "Nelze přejmenovat");
                var txtBox = editingElement as System.Windows.Controls.TextBox;
                if (txtBox != null) txtBox.Text = oldName;
                return;
            }

            // Only the first list entry with the old name is renamed.
            var passTrackModel = _allTracks.FirstOrDefault(t => t.Name == oldName);
            if (passTrackModel != null) passTrackModel.Name = newName;
            // A track shown from file follows the rename, so its entry points are rewritten under
            // the new name.
            if (ActualPassTrackFromFile.Name == oldName) ActualPassTrackFromFile.Name = newName;

            // The track file and its ".TE" file are moved together so the pair stays matched by
            // name. A track created but not yet recorded has no track file.
            if (File.Exists(_properties.PathToTrack + oldName))
            {
                File.Move(_properties.PathToTrack + oldName, _properties.PathToTrack + newName);
            }
            if (File.Exists(_properties.PathToTrack + oldName + ".TE"))
            {
                File.Move(_properties.PathToTrack + oldName + ".TE", _properties.PathToTrack + newName + ".TE");
            }

            // _worker is restarted after the files are moved.
            _worker.RunWorkerAsync();
            Logger.Debug("Ended");
        }

        public void ChangeDestription(string newDestription, string oldDestription, TrackPoint selectedEntryPoint)
        {
            // Sets a new description on one entry point of the shown track, then rebuilds that
            // track's ".TE" file, as DeleteEntryPoint does.
            Logger.Debug("started - change description entry point (delete exist file with old description, create new files with new description)");
            if (IsActualDisplayed)
            {
                // An entry point is found by its old description together with its time, never a
                // track point of the same time. If no match is found, nothing changes.
                var point = ActualPassTrack.HandledPoints.FirstOrDefault(p => p.PointType == PassTrackModel.PointType.EntryPoint && (p.Description == oldDestription) && p.PosDate == selectedEntryPoint.PosDate);
                if (point == null) return;
                point.Description = newDestription;

                // The ".TE" file is deleted and written again from every entry point in memory, so
                // the changed description is saved in list order.
                File.Delete(_properties.PathToTrack + ActualPassTrack.Name + ".TE");
                foreach (var entryPoint in ActualPassTrack.HandledPoints.Where(p => p.PointType == PassTrackModel.PointType.EntryPoint))
                {
                    JsonSerializeObject(entryPoint, _properties.PathToTrack + ActualPassTrack.Name + ".TE");
                }
            }
            else
            {
                // Same lookup and rewrite for the track loaded from file.
                var point = ActualPassTrackFromFile.HandledPoints.FirstOrDefault(p => p.PointType == PassTrackModel.PointType.EntryPoint && (p.Description == oldDestription) && p.PosDate == selectedEntryPoint.PosDate);
                if (point == null) return;
                point.Description = newDestription;

                File.Delete(_properties.PathToTrack + ActualPassTrackFromFile.Name + ".TE");
                foreach (var entryPoint in ActualPassTrackFromFile.HandledPoints.Where(p => p.PointType == PassTrackModel.PointType.EntryPoint))
                {
                    JsonSerializeObject(entryPoint, _properties.PathToTrack + ActualPassTrackFromFile.Name + ".TE");
                }
            }
            Logger.Debug("Ended");
        }

        #endregion

        #region InfoMapWindow

        /// <summary>
        /// Created once in CreateInfoMapWindow and reused for every click; only its anchor and
        /// IsOpen change.
        /// </summary>
        private ESRI.ArcGIS.Client.Toolkit.InfoWindow _infoMapWindow;
        /// <summary>
        /// Holds the merged XAML resources that supply the "InfoMapWindow" template.
        /// </summary>
        private ResourceDictionary _visualizerResourceDictionary;

        /// <summary>
        /// Closes any open info window, then builds new rows from the clicked graphic's TrackPoint.
        /// Track points show speed and course, and entry points show their note. The window is then
        /// opened at the point.
        /// </summary>
        private void TrackPointGraphicsLayer_MouseLeftButtonDown(object sender, GraphicMouseButtonEventArgs e)
        {
            Logger.Debug("started - open infoWindow and create dictionary with info about points");
            _infoMapWindow.IsOpen = false;

            // A new dictionary is assigned on each click, so the setter's change notification
            // carries the new rows.
            Dictionary = new Dictionary<string, string>();
            var trackPoint = e.Graphic.Attributes["DataContext"] as TrackPoint;
            // A graphic with no TrackPoint in "DataContext" leaves the window closed.
            if (trackPoint == null) return;

            Dictionary.Add("Datum: ", trackPoint.PosDate.ToString());
            Dictionary.Add("Longitude: ", LongitudeConverter.ConvertToString(trackPoint.PositionX));
            Dictionary.Add("Latitude: ", LatitudeConverter.ConvertToString(trackPoint.PositionY));
            if (trackPoint.PointType == PassTrackModel.PointType.TrackPoint)
            {
                // Sog is treated as knots and shown in km/h with one decimal place.
                Dictionary.Add("Rychlost: ", string.Format("{0:F1} {1}", SpeedConverter.KnotsToKmh(trackPoint.Sog.Value), "km/h"));
                Dictionary.Add("Kurz: ", CourseConverter.ConvertToString(trackPoint.Cog.Value));
            }
            if (trackPoint.PointType == PassTrackModel.PointType.EntryPoint)
            {
                Dictionary.Add("Poznámka", trackPoint.Description);
            }

            _infoMapWindow.Anchor = new MapPoint(trackPoint.PositionX, trackPoint.PositionY);
            _infoMapWindow.IsOpen = true;
            // Marks the click as handled so it goes no further once the window is open.
            e.Handled = true;
            Logger.Debug("Ended");
        }

        /// <summary>
        /// Loads PassTrackControl.xaml from this assembly, takes its "InfoMapWindow" DataTemplate
        /// and registers the window in the map's main grid. Initialized calls this before attaching
        /// the click handler that opens the window.
        /// </summary>
        private void CreateInfoMapWindow()
        {
            Logger.Debug("Started");
            //creating data template
            var resourceDictionarySource = new ResourceDictionary();
            resourceDictionarySource.Source = new Uri(@"/PassTrackPlugin;component/Graphics/PassTrackControl.xaml", UriKind.Relative);

            _visualizerResourceDictionary = new ResourceDictionary();
            _visualizerResourceDictionary.MergedDictionaries.Add(resourceDictionarySource);

            _infoMapWindow = new ESRI.ArcGIS.Client.Toolkit.InfoWindow
            {
                Padding = new Thickness(2),
                CornerRadius = 5,
                Background = Brushes.White,
                BorderBrush = Brushes.Black,
                ContentTemplate = (DataTemplate)_visualizerResourceDictionary["InfoMapWindow"]
            };

            _mapWindow.RegisterControlToMainGrid(_infoMapWindow);
            Logger.Debug("Ended");
        }

        #endregion

        #region ExtentChange

        //refreshuje pouze aktualni zobrazovanou trasu
        private void _mapWindow_MapExtentChanged(Envelope extent, double scale, double resolution)
        {
            // Stores the new extent, shows the point layer and corrects the drawn set without
            // clearing it, so only points that entered or left the view change.
            ActualExtent = extent;
            _mapVisualizer.TrackPointGraphicsLayer.Visible = true; 
            ShowActualPoint(false);
        }

        #endregion

        #endregion

        #region Properities

        /// <summary>
        /// Set from the background thread by ProcessNotifyEvent, and read by AddTrackPoint and
        /// AddTrackEntryPoint on the dispatcher thread.
        /// </summary>
        public TrackPoint ActualTrackPoint
        {
            get { return _actualTrackPoint; }
            set
            {
                _actualTrackPoint = value;
                PropertyChanged.Raise(() => ActualTrackPoint);
            }
        }

        /// <summary>
        /// The track list shown in the manager window, filled by LoadOnlyFirstLastTracks and by new
        /// logs.
        /// </summary>
        public DispatchingObservableCollection<PassTrackModel> AllTracks
        {
            get { return _allTracks; }
            set
            {
                _allTracks = value;
                PropertyChanged.Raise(() => AllTracks);
            }
        }

        /// <summary>
        /// Also drives CreateNewPassTrackCommand, which needs at least three characters.
        /// </summary>
        public string NewTrackName
        {
            get { return _newTrackName; }
            set
            {
                _newTrackName = value;
                PropertyChanged.Raise(() => NewTrackName);
            }
        }

        /// <summary>
        /// The typed note given to the next entry point.
        /// </summary>
        public string NewDescription
        {
            get { return _newDescription; }
            set
            {
                _newDescription = value;
                PropertyChanged.Raise(() => NewDescription);
            }
        }

        /// <summary>
        /// Read by ProcessNotifyEvent on the background thread to decide whether a fix is recorded.
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                _isRecording = value;
                PropertyChanged.Raise(() => IsRecording);
            }
        }

        /// <summary>
        /// Entry points of the displayed track: the current one, or the one loaded from file.
        /// </summary>
        public List<TrackPoint> EntriesPassTrackModel
        {
            get
            {
                // Builds a new list on every read, so a change to the entries is seen only after a
                // change notification for this property.
                var passTrack = IsActualDisplayed ? ActualPassTrack : ActualPassTrackFromFile;
                return passTrack != null ? passTrack.HandledPoints.Where(t => t.PointType == PassTrackModel.PointType.EntryPoint).ToList() : new List<TrackPoint>();
            }
        }

        #region infoWindow - grid with data

        /// <summary>
        /// Label and value rows for the info window, replaced on each click.
        /// </summary>
        public Dictionary<string, string> Dictionary
        {
            get { return _dictionary; }
            set
            {
                _dictionary = value;
                PropertyChanged.Raise(() => Dictionary);
            }
        }
        #endregion

        /// <summary>
        /// The log that fixes and new entry points go to, holding both kinds of points.
        /// </summary>
        public PassTrackModel ActualPassTrack
        {
            get { return _actualPassTrack; }
            set
            {
                _actualPassTrack = value;
                PropertyChanged.Raise(() => ActualPassTrack);
            }
        }

        /// <summary>
        /// A track other than the active log, loaded from its files for display.
        /// </summary>
        public PassTrackModel ActualPassTrackFromFile
        {
            get { return _actualPassTrackFromFile; }
            set
            {
                _actualPassTrackFromFile = value;
                PropertyChanged.Raise(() => ActualPassTrackFromFile);
            }
        }

        /// <summary>
        /// Setting true empties ActualPassTrackFromFile, so showing that track again means
        /// reloading it from file.
        /// </summary>
        public bool IsActualDisplayed
        {
            get { return _isActualDisplayed; }
            set
            {
                _isActualDisplayed = value;
                if (_isActualDisplayed) ActualPassTrackFromFile.HandledPoints.Clear();
                PropertyChanged.Raise(() => IsActualDisplayed);
            }
        }

        /// <summary>
        /// The visible map extent that ShowActualPoint uses to choose points; updated on every
        /// extent change.
        /// </summary>
        public Envelope ActualExtent
        {
            get { return _actualExtent; }
            set
            {
                _actualExtent = value;
                PropertyChanged.Raise(() => ActualExtent);
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each command is built on first use and then reused. The CanExecute checks read the
        /// manager window's grid selections.
        /// </summary>
        public ICommand DisplayTrackLogCommand
        {
            get { return _displayTrackLogCommand ?? (_displayTrackLogCommand = new RelayCommand(param => DisplayTrackLog(), param => !(_trackManagerWindow.TracksDataGrid.SelectedItem == null))); }
        }

        public ICommand CreateNewPassTrackCommand
        {
            // Passes null, so the typed NewTrackName is used as it is rather than derived from the
            // current log.
            get { return _createNewPassTrackCommand ?? (_createNewPassTrackCommand = new RelayCommand(param => CreateNewPassTrack(null), param => NewTrackName != null && NewTrackName.Length > 2)); }
        }

        public ICommand DeletePassTrackCommand
        {
            get { return _deletePassTrackCommand ?? (_deletePassTrackCommand = new RelayCommand(param => DeletePassTrack(), param => !(_trackManagerWindow.TracksDataGrid.SelectedItem == null))); }
        }

        public ICommand RecordTrackCommand
        {
            // Recording can only be toggled once the active log has a name.
            get { return _recordTrackCommand ?? (_recordTrackCommand = new RelayCommand(param => RecordTrack(), param => ActualPassTrack.Name != null)); }
        }

        public ICommand AddTrackEntryPointCommand
        {
            // Has no CanExecute check; AddTrackEntryPoint itself reports when no fix is known yet.
            get { return _addTrackEntryPointCommand ?? (_addTrackEntryPointCommand = new RelayCommand(param => AddTrackEntryPoint())); }
        }

        public ICommand CenterToEntryPointCommand
        {
            get { return _centerToEntryPointCommand ?? (_centerToEntryPointCommand = new RelayCommand(param => CenterToEntryPoint(), param => !(_trackManagerWindow.EntryPointDataGrid.SelectedItem == null))); }
        }

        public ICommand CloseInfoMapWindowCommand
        {
            // Only closes the info window; its rows stay until the next click.
            get { return _closeInfoMapWindowCommand ?? (_closeInfoMapWindowCommand = new RelayCommand(param => _infoMapWindow.IsOpen = false)); }
        }

        public ICommand DeleteEntryPointCommand
        {
            get { return _deleteEntryPointCommand ?? (_deleteEntryPointCommand = new RelayCommand(param => DeleteEntryPoint(), param => !(_trackManagerWindow.EntryPointDataGrid.SelectedItem == null))); }
        }
        #endregion

        #region Interface

        /// <summary>
        /// Raised through the Raise extension with property expressions, including from the
        /// background thread.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Imports and Exports

        /// <summary>
        /// Filled by the host before OnImportsSatisfied runs.
        /// </summary>
        [Import]
        private IMapPlugin _mapWindow;

        [Import]
        private IControlManager _controlManager;

        /// <summary>
        /// Supplies PathToTrack, CurrentTrackLog, DistanceLog and TimeLog to the methods above.
        /// </summary>
        [Import]
        private PassTrackPluginProperties _properties;

        [Import]
        private TrackManagerWindow _trackManagerWindow;

        #endregion

        #region Variables

        /// <summary>
        /// Runs WorkerDoWork, the queue consumer.
        /// </summary>
        private BackgroundWorker _bgWorker;
        private BackgroundWorker _worker;
        private BackgroundWorker _displayTrackWorker;
        private BackgroundWorker _addAllTracksWorker;

        /// <summary>
        /// Captured when the instance is constructed, so AddTrackPoint runs on the thread that
        /// created the plugin.
        /// </summary>
        private Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        private const string GpsPositionMsg = "gps:position";

        /// <summary>
        /// A FIFO queue. NotifyEvent adds to it from any thread, and WorkerDoWork takes from it one
        /// event at a time with a timeout.
        /// </summary>
        private BlockingCollection<PluginEvent> _queue = new BlockingCollection<PluginEvent>(new ConcurrentQueue<PluginEvent>());
        private MapVisualizer _mapVisualizer;

        /// <summary>
        /// The drawn subset shared with MapVisualizer; its Name is the track that DeletePassTrack
        /// refuses to delete.
        /// </summary>
        private PassTrackModel _passTrackModel;
        private TrackPoint _actualTrackPoint;
        private DispatchingObservableCollection<PassTrackModel> _allTracks;
        private PassTrackModel _actualPassTrack;
        private PassTrackModel _actualPassTrackFromFile;
        private string _newTrackName;
        private string _newDescription;
        private bool _isRecording;
        private bool _isActualDisplayed;

        private RelayCommand _displayTrackLogCommand;
        private RelayCommand _createNewPassTrackCommand;
        private RelayCommand _deletePassTrackCommand;
        private RelayCommand _recordTrackCommand;
        private RelayCommand _renameTrackCommand;
        private RelayCommand _zoomToTrackCommand;
        private RelayCommand _addTrackEntryPointCommand;
        private RelayCommand _centerToEntryPointCommand;
        private RelayCommand _closeInfoMapWindowCommand;
        private RelayCommand _deleteEntryPointCommand;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private Dictionary<string, string> _dictionary;
        private Envelope _actualExtent;

        #endregion
    }
}

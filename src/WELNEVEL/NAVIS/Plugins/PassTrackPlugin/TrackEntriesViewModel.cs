/*
 * View model, exported through MEF, behind the track entry list. It exposes the current
 * PassTrackModel and the selected entry for binding, plus commands to add or remove entries.
 * Adding stamps the current GPS fix with the current time and its projected coordinates, then
 * hands the entry to the model's current track. Failures in either command are logged and shown in
 * a message box rather than thrown. IsAutoAddEntries reads and writes the imported plugin
 * properties.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NLog;
using WELNEVEL.MapSuiteEx;
using WELNEVEL.MapSuiteEx.ProjectionExtensions;
using WELNEVEL.NAVIS.NavisDb;
using WELNEVEL.SystemEx;
using WELNEVEL.SystemEx.WPF;
using WELNEVEL.NAVIS.Plugins.PassTrackPlugin;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
	[Export]
	public class TrackEntriesViewModel : INotifyPropertyChanged, IPartImportsSatisfiedNotification
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private PassTrackModel _passTrackModel;


		private TrackEntry _selectedTrackEntry;


        private ICommand _addNewTrackEntryCommand;
		private ICommand _removeTrackEntryCommand;

		/// <summary>
		/// Set by MEF composition after construction; null until then.
		/// </summary>
		[Import]
		private PassTrackPluginProperties _properties;


		public TrackEntriesViewModel()
		{
		}


		public void OnImportsSatisfied()
		{
		}


		#region NotifyPropertyChanged members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion NotifyPropertyChanged members





		public PassTrackModel PassTrackModel
		{
			get { return _passTrackModel; }
			set
			{
				_passTrackModel = value;
				PropertyChanged.Raise(() => this.PassTrackModel);
			}
		}

		public TrackEntry SelectedTrackEntry
		{
			get { return _selectedTrackEntry; }
			set
			{
				_selectedTrackEntry = value;
				PropertyChanged.Raise(() => this.SelectedTrackEntry);
			}
		}

		public bool IsAutoAddEntries
		{
			get
			{
				// Reads false until the properties import is satisfied.
				return _properties != null && _properties.AutoAddTrackEntries;
			}
			set
			{
				_properties.AutoAddTrackEntries = value;
				PropertyChanged.Raise(() => this.IsAutoAddEntries);
			}
		}

		public ICommand AddNewTrackEntryCommand
		{
			get
			{
				if (_addNewTrackEntryCommand == null)
				{
					// Enabled only while a model with a current track exists, since
					// AddNewTrackEntry appends to that track.
					_addNewTrackEntryCommand = new RelayCommand(
						param => this.AddNewTrackEntry(),
						param => _passTrackModel != null && _passTrackModel.CurrentTrack != null);
				}

				return _addNewTrackEntryCommand;
			}
		}

		public ICommand RemoveTrackEntryCommand
		{
			get
			{
				if (_removeTrackEntryCommand == null)
					_removeTrackEntryCommand = new RelayCommand(
						param => this.RemoveTrackEntry(param as TrackEntry),
						param => param as TrackEntry != null);


				return _removeTrackEntryCommand;
			}
		}

		public void AddNewTrackEntry()
		{
			try
			{
				// Without a GPS fix both coordinates stay NaN and are passed on to the projection
				// and the entry.
				double latitude = double.NaN;
				double longitude = double.NaN;

				var coord = _passTrackModel.CurrentGpsCoord;
				if (coord != null)
				{
					latitude = coord.Latitude;
					longitude = coord.Longitude;
				}

				//84,4326 -> S-JTSK,5514
				var xyJtsk = new TPointShape(longitude, latitude, 4326);
				// Projected into the SRS the places shapefile uses by default, which fills XJTSK
				// and YJTSK.
				xyJtsk = xyJtsk.Project(102067);

				var te = new TrackEntry()
				{
					ArrivalTime = System.DateTime.Now,
					Latitude = latitude,
					Longitude = longitude,
					XJTSK = xyJtsk.X,
					YJTSK = xyJtsk.Y,
				};

				_passTrackModel.AddTrackEntry(_passTrackModel.CurrentTrack, te, false);
			}
			catch (Exception e)
			{
				logger.ErrorException("Add new pass track entry failed", e);
				MessageBox.Show("Add new pass track entry failed\n\n" + e.Message, "Exception");
			}
		}

		public void RemoveTrackEntry(TrackEntry trackEntry)
		{
			try
			{
				_passTrackModel.RemoveTrackEntry(trackEntry);
			}
			catch (Exception e)
			{
				logger.ErrorException("Remove track entry failed", e);
				MessageBox.Show("Remove track entry failed\n\n" + e.Message, "Exception");
			}
		}
	}
}

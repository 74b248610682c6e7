/*
 * Turns a recorded track, stored as a point shapefile, into a saved route. On Convert,
 * SimplifyTrackToLineShape joins every point into one line and simplifies it by a tolerance in
 * meters. After the user accepts the before and after vertex counts, SaveToNewRoute stores the
 * vertices as waypoints through the DAO. The window is its own DataContext, and ShapeFileName must
 * be set before Convert is pressed; DialogResult becomes true only once a route is saved.
 */
using System;
using System.Windows.Controls;
using NLog;
using System.Linq;
using WELNEVEL.NAVIS.NavisDb.DataAccess;
using WELNEVEL.NAVIS.NavisDb;
using WELNEVEL.SystemEx.WPF;
using WELNEVEL.MapSuiteEx;
using WELNEVEL.SystemEx.Localization;
using System.Windows;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
	/// <summary>
	/// Interaction logic for ConvertTrackToRouteWindow.xaml
	/// </summary>
	public partial class ConvertTrackToRouteWindow:Window
	{
		#region Private fields
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Starting tolerance in meters for the simplification.
		/// </summary>
		private const double DEFAULT_TOLERANCE = 20.0;

		private NavisDAO _dao;
		#endregion


		public ConvertTrackToRouteWindow(NavisDAO dao)
		{
			InitializeComponent();
			_dao = dao;

			DataContext = this;
			RouteName = string.Empty;
			Tolerance = DEFAULT_TOLERANCE;
		}


		public string ShapeFileName { get; set; }
		public string RouteName { get; set; }
		public double Tolerance { get; set; }


		private void SaveToNewRoute(string name, ThinkGeo.MapSuite.Core.LineShape trackLine)
		{
			var newRoute = new Route
						{
							Name = name,
							CreateTime = DateTime.Now
						};

			// Waypoints carry SRS 4326, so vertex X and Y are stored as longitude and latitude.
			trackLine.Vertices.ForEach(v => newRoute.AddWaypoint(
						new Waypoint
						{
							SRS = 4326,
							X = v.X,
							Y = v.Y
						}));

			_dao.AddRoute(newRoute, true);
		}

		private ThinkGeo.MapSuite.Core.LineShape SimplifyTrackToLineShape(double tolerance, string shapeFileName, out int origCnt)
		{
			ThinkGeo.MapSuite.Core.LineShape trackLine;
			var layer = new ThinkGeo.MapSuite.Core.ShapeFileFeatureLayer(shapeFileName, ThinkGeo.MapSuite.Core.ShapeFileReadWriteMode.ReadOnly);

			layer.Open();
			try
			{
				var allFeatures = layer.FeatureSource.GetAllFeatures(ThinkGeo.MapSuite.Core.ReturningColumnsType.NoColumns);
				// Vertices keep the shapefile's feature order; a non-point feature aborts the
				// conversion.
				trackLine = new ThinkGeo.MapSuite.Core.LineShape(allFeatures.Select(f =>
				{
					var pointshape = f.GetShape() as ThinkGeo.MapSuite.Core.PointShape;

					if (pointshape == null)
					{
						logger.Error("Unexpected feature type.");
						throw new ArgumentException("Unexpected feature type.");
					}

					return new ThinkGeo.MapSuite.Core.Vertex(pointshape);
				}));
			}
			finally
			{
				layer.Close();
			}

			// Count before simplification, later shown beside the simplified count.
			origCnt = trackLine.Vertices.Count;


			//compute degrees for simplification
			//compute X degrees from tolerance in distance using the center Y for computing
			var boundingBox = trackLine.GetBoundingBox();
			var centerY = boundingBox.GetCenterPoint().Y;
			// The tolerance is in meters but the vertices are in degrees, so it is turned into a
			// longitude difference at the track's center latitude. The same 20 m gives a larger
			// degree value the farther the track lies from the equator.
			var xTolerance = ThinkGeo.MapSuite.Core.DecimalDegreesHelper.GetLongitudeDifferenceFromDistance(tolerance, ThinkGeo.MapSuite.Core.DistanceUnit.Meter, centerY);

			var simpleLine = trackLine.Simplify(
						ThinkGeo.MapSuite.Core.GeographyUnit.Meter,
						xTolerance,
						ThinkGeo.MapSuite.Core.DistanceUnit.Meter,
						ThinkGeo.MapSuite.Core.SimplificationType.TopologyPreserving
						);
			
			ThinkGeo.MapSuite.Core.LineShape result;

			// A result split into several lines is refused with a message and null, so nothing
			// gets saved.
			if (simpleLine.Lines.Count > 1)
			{
				logger.Warn("Simplification returns more than one line.");
				MessageBox.Show(TH.Localise("M_SIMPLIFICATION_MORE_LINES"));
				result = null;
			}

			else result = simpleLine.Lines.FirstOrDefault();

			return result;
		}

		#region UI Events
		private void convertBtn_Click(object sender, RoutedEventArgs e)
		{
			bool done = false;
			var title = ConvertWin.Title;

			ThinkGeo.MapSuite.Core.LineShape trackLine = null;
			int origCnt = 0;

			// Wait blocks until the worker finishes; any exception is shown there and leaves
			// trackLine null.
			System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				try
				{
					trackLine = SimplifyTrackToLineShape(Tolerance, ShapeFileName, out origCnt);
				}

				catch (Exception ex)
				{
					logger.ErrorException(ex.Message, ex);
					MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}

			}).Wait();

			if (trackLine != null)
			{
				var res = MessageBox.Show(

					string.Format(TH.Localise("M_TRACK_SIMPLIFIED"),
						origCnt,
						trackLine.Vertices.Count),

					title,

					MessageBoxButton.YesNo
					);

				// On No the dialog stays open, so the tolerance can be changed and Convert pressed
				// again.
				if (res == MessageBoxResult.Yes)
				{
					SaveToNewRoute(RouteName, trackLine);
					done = true;
				}
			}

			if (done)
			{
				DialogResult = done;
				Close();
			}
		}

		private void cancelBtn_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
		#endregion
	}
}

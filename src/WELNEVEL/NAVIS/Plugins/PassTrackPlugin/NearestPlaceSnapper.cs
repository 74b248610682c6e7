/*
 * Finds the place in a places shapefile that lies nearest a WGS84 position, for adding track
 * entries automatically. The constructor looks for the file first under Data beside the assembly,
 * then under a data path read from the local machine registry. It builds the spatial index if one
 * is absent and keeps a read-only feature source. If no file is found, IsEnabled stays false and
 * QueryNearest returns null. Otherwise QueryNearest projects the position into the shapefile's
 * SRS, reads the features inside a 200 m box under a lock, and turns the closest one into a
 * SnapPlace with WGS84 coordinates.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using NLog;
using ThinkGeo.MapSuite.Core;
using WELNEVEL.MapSuiteEx;
using WELNEVEL.MapSuiteEx.ProjectionExtensions;
using WELNEVEL.SystemEx.Extension;
using WELNEVEL.SystemEx.Extension.StringExtensions;
using Microsoft.Win32;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
	public class NearestPlaceSnapper
	{
		private static readonly Logger logger =
					LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Buffer distance in meters around the position; places outside the resulting bounding box
		/// are not considered.
		/// </summary>
		private const Double SNAP_DISTANCE = 200d;
		private const Int32 DEFAULT_SRS = 102067; //EPSG:5514/102067

		private readonly String PLACES_SHAPE_FILE_DEFAULT =
			@"$(ASSEMBLY_DIRECTORY)\Data\places.shp"
			.EvaluateEnvironmentVariables();

		private Int32 PLACES_SHAPE_FILE_SRS = DEFAULT_SRS; //"EPSG:5514"
		private GeographyUnit PLACES_SHAPE_FILE_GEOGRAPHY_UNIT = GeographyUnit.Meter;

		private ShapeFileFeatureSource _placesFeatureSource;

		private readonly Object _locker = new Object();

		public NearestPlaceSnapper()
		{
			var placesFile = GetPlacesFilePath().EvaluateEnvironmentVariables();

			// A missing file is not an error: the snapper just stays disabled.
			if (placesFile == null || !File.Exists(placesFile))
			{
				logger.Warn("File \""
					+ placesFile
					+ "\" not found. This file is needed to use automatic TrackEntry adding.");

				return;
			}

			//build the shapeindex (.tidx) file for the .shp file
			ShapeFileFeatureSource.BuildIndexFile(placesFile, BuildIndexMode.DoNotRebuild);

			_placesFeatureSource = new ShapeFileFeatureSource(placesFile);
			_placesFeatureSource.ReadWriteMode = ShapeFileReadWriteMode.ReadOnly;
			_placesFeatureSource.RequireIndex = true;
		}

		public bool IsEnabled
		{
			get { return _placesFeatureSource != null; }
		}

		public SnapPlace QueryNearest(Double latitude, Double longitude)
		{
			// NaN coordinates mean there is no position and yield null.
			if (_placesFeatureSource == null || Double.IsNaN(latitude) || Double.IsNaN(longitude))
				return null;
			
			var position = new TPointShape(longitude, latitude, 4326)
					.Project(PLACES_SHAPE_FILE_SRS);
			
			logger.Debug("Count position {0}", position);


			Collection<Feature> features = null;
			// The shared feature source is opened and closed on each query, so the lock stops
			// concurrent callers from closing it under each other. Read errors are logged and
			// treated as no match.
			lock (_locker)
			{
				try
				{
					_placesFeatureSource.Open();

					var boundingBox = position.Buffer(SNAP_DISTANCE, PLACES_SHAPE_FILE_GEOGRAPHY_UNIT, DistanceUnit.Meter).GetBoundingBox();
					features = _placesFeatureSource.GetFeaturesInsideBoundingBox(boundingBox,
						 ReturningColumnsType.AllColumns);

					logger.Debug("Read features in buffer", features);
				}
				catch (Exception e)
				{
					logger.Error(e.Message, e);
				}

				finally
				{
					if (_placesFeatureSource != null)
						_placesFeatureSource.Close();
				}
			}
			if (features == null || features.Count < 1)
				return null;

			// The bounding box only filters candidates, so the nearest one is picked by exact
			// distance in meters.
			var nearestFeature =
				features.MinBy(f => position.GetDistanceTo(f.GetShape(), PLACES_SHAPE_FILE_GEOGRAPHY_UNIT, DistanceUnit.Meter));

			var result = FeatureToSnapPlace(nearestFeature);
			
			logger.Debug("Get snap place {0}", result);

			return result;
		}

		private SnapPlace FeatureToSnapPlace(Feature feature)
		{
			var result = new SnapPlace();

			// The shapefile must have ID, NAME and NOTES columns; ID is converted to Int32.
			result.Id = Convert.ToInt32(feature.ColumnValues["ID"]);
			result.Name = feature.ColumnValues["NAME"];
			result.Notes = feature.ColumnValues["NOTES"];

			var center = feature.GetShape().GetCenterPoint();
			var centerWgs = center.Project<PointShape>(PLACES_SHAPE_FILE_SRS, 4326);

			result.Latitude = centerWgs.Y;
			result.Longitude = centerWgs.X;

			return result;
		}

		private string GetPlacesFilePath()
		{
			if (File.Exists(PLACES_SHAPE_FILE_DEFAULT))
			{
				logger.Trace("Using local file: {0}", PLACES_SHAPE_FILE_DEFAULT);
				return PLACES_SHAPE_FILE_DEFAULT;
			}

			var path = GetRegistryDataPath();

			if (path == null)
				return null;

			logger.Trace("Using file on registry data path: {0}", path);
			return Path.Combine(path, "places.shp");
		}

		private string GetRegistryDataPath()
		{
			// A 32-bit process on 64-bit Windows reads the WOW6432Node view of the key.
			if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
			{
				return ReadRegistryValue(@"SOFTWARE\Wow6432Node\WelneVel\Navis\PassTrack", "PassTrackDataPath");
			}

			return ReadRegistryValue(@"SOFTWARE\WelneVel\Navis\PassTrack", "PassTrackDataPath");
		}

		private string ReadRegistryValue(string keyPath, string valueName)
		{
			using (var key = Registry.LocalMachine.OpenSubKey(keyPath, false))
			{
				if (key == null)
				{
					logger.Trace("keyPath does not exist: {0}", keyPath);
					return null;
				}

				return Convert.ToString(key.GetValue(valueName, null));
			}
		}
	}
}

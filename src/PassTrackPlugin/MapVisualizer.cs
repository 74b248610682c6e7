/*
 * Shows the model's handled track points on the map as a single graphics layer. The constructor
 * stores the map plugin and model, loads the plugin's XAML resource dictionary, and then builds
 * the layer. Building the layer binds it to the model's points, draws each point with the
 * TrackPoint template and registers the layer with the map plugin. The resource dictionary must be
 * ready before CreateTrackPointGraphicsLayer runs, because the symbol's template is looked up in
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using GisCore.PluginInterfaces;
using NLog;
using PassTrackPlugin.Graphics;
using PassTrackPlugin.Model;
using ESRI.ArcGIS.Client.Toolkit;
using System.Windows.Data;
using System;


namespace PassTrackPlugin
{
    class MapVisualizer
    {
        private readonly IMapPlugin _mapPlugin;
        private readonly PassTrackModel _passTrackModel;

        private readonly ResourceDictionary _visualizerResourceDictionary;

        /// <summary>
        /// 4326 is the EPSG code for WGS84 longitude and latitude in degrees.
        /// </summary>
        private const int DefaultSpatialReference = 4326; // WGS84
        

        public GraphicsLayer TrackPointGraphicsLayer { get; private set; }
       
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public MapVisualizer(IMapPlugin mapPlugin, PassTrackModel passTrackModel)
        {
            Logger.Debug("started");

            _mapPlugin = mapPlugin;
            _passTrackModel = passTrackModel;

            ResourceDictionary rd = new ResourceDictionary
            {
                Source = new System.Uri("/PassTrackPlugin;component/Graphics/ResourceDictionary.xaml", System.UriKind.Relative)
            };

            // The loaded dictionary is added as a merged dictionary, so keys such as TrackPoint
            // are resolved through this wrapper.
            _visualizerResourceDictionary = new ResourceDictionary();
            _visualizerResourceDictionary.MergedDictionaries.Add(rd);

            CreateTrackPointGraphicsLayer();

            Logger.Debug("Ended");
        }
        private void CreateTrackPointGraphicsLayer()
        {
            Logger.Debug("started");
            TrackPointGraphicsLayer = new GraphicsLayer { ID = "TrackPointGraphicsLayer" };

            // The data source takes the model's HandledPoints collection instance as it stands at
            // this call. It reads each item's PositionX and PositionY as x and y in WGS84.
            PointDataSource geoDataSource = new PointDataSource{ItemsSource = _passTrackModel.HandledPoints, DataSpatialReference = new SpatialReference(DefaultSpatialReference),
                                                                    XCoordinateBinding = new Binding("PositionX"), YCoordinateBinding = new Binding("PositionY")};

            TrackPointGraphicsLayer.GraphicsSource = geoDataSource;

            // create a new simple renderer
            SimpleRenderer r = new SimpleRenderer();
            // Every point uses this one symbol, built from the TrackPoint control template and
            // offset by 5 on both axes.
            MarkerSymbol msPoint = new MarkerSymbol { OffsetX = 5, OffsetY = 5, ControlTemplate = (ControlTemplate)_visualizerResourceDictionary["TrackPoint"] };
            r.Symbol = msPoint;

            TrackPointGraphicsLayer.Renderer = r;

            // register layer
            _mapPlugin.RegisterLayer(TrackPointGraphicsLayer);
            Logger.Debug("Ended");
        }
	}
}

// Stand-in for the WPF map control library (ESRI.ArcGIS.Client): geometry with the envelope test that the
// plug-in's thinning rests on, and plain holders for the layer, renderer, symbol and info window it sets.
// Nothing is drawn: a renderer is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Toolkit;

namespace ESRI.ArcGIS.Client.Geometry
{
    public class Envelope
    {
        public Envelope(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = xMin;
            YMin = yMin;
            XMax = xMax;
            YMax = yMax;
        }

        public double XMin { get; private set; }

        public double YMin { get; private set; }

        public double XMax { get; private set; }

        public double YMax { get; private set; }

        /// <summary>
        /// True when the two envelopes share at least a point; no envelope (null) intersects nothing.
        /// </summary>
        public bool Intersects(Envelope other)
        {
            return other != null && XMin <= other.XMax && other.XMin <= XMax && YMin <= other.YMax && other.YMin <= YMax;
        }
    }

    public class MapPoint
    {
        public MapPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public Envelope Extent
        {
            get { return new Envelope(X, Y, X, Y); }
        }
    }

    public class SpatialReference
    {
        public SpatialReference(int wkid)
        {
            WKID = wkid;
        }

        public int WKID { get; private set; }
    }
}

namespace ESRI.ArcGIS.Client.Symbols
{
    public class MarkerSymbol
    {
        public double OffsetX { get; set; }

        public double OffsetY { get; set; }

        public ControlTemplate ControlTemplate { get; set; }
    }
}

namespace ESRI.ArcGIS.Client
{
    public class Graphic
    {
        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
    }

    public class GraphicMouseButtonEventArgs : EventArgs
    {
        public Graphic Graphic { get; set; }

        public bool Handled { get; set; }
    }

    public class SimpleRenderer
    {
        public MarkerSymbol Symbol { get; set; }
    }

    public class GraphicsLayer
    {
        public string ID { get; set; }

        public bool Visible { get; set; } = true;

        public PointDataSource GraphicsSource { get; set; }

        public SimpleRenderer Renderer { get; set; }

#pragma warning disable CS0067 // raised by a map that draws the layer; the stand-in draws nothing
        public event EventHandler<GraphicMouseButtonEventArgs> MouseLeftButtonDown;
#pragma warning restore CS0067
    }
}

namespace ESRI.ArcGIS.Client.Toolkit
{
    /// <summary>
    /// This stub only holds the items and bindings, unlike the toolkit's PointDataSource, which
    /// turns each item of ItemsSource into a graphic at the point its two coordinate bindings give.
    /// </summary>
    public class PointDataSource
    {
        public IEnumerable ItemsSource { get; set; }

        public SpatialReference DataSpatialReference { get; set; }

        public Binding XCoordinateBinding { get; set; }

        public Binding YCoordinateBinding { get; set; }
    }

    public class InfoWindow : ContentControl
    {
        public double CornerRadius { get; set; }

        public MapPoint Anchor { get; set; }

        /// <summary>
        /// Setting IsOpen shows nothing in this stub, unlike the toolkit's InfoWindow, which opens
        /// over its map at Anchor.
        /// </summary>
        public bool IsOpen { get; set; }
    }
}

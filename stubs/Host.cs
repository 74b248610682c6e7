// Stand-in for the map host's own parts that the plug-in imports: the map window (IMapPlugin) and the
// control manager (IControlManager). The map keeps what is registered with it and tells its extent;
// it draws nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using GisCore;
using GisCore.PluginInterfaces;

namespace GisCore.Host
{
    [Export(typeof(IMapPlugin))]
    public class MapPlugin : IMapPlugin
    {
        /// <summary>
        /// Half the side of the shown extent, in degrees.
        /// </summary>
        private const double HalfExtent = 0.5;

        public List<GraphicsLayer> Layers { get; } = new List<GraphicsLayer>();

        public List<UIElement> Controls { get; } = new List<UIElement>();

        public bool IsBusy { get; set; }

        public event Action<Envelope, double, double> MapExtentChanged;

        public void RegisterLayer(GraphicsLayer layer)
        {
            Layers.Add(layer);
        }

        public void RegisterControlToMainGrid(UIElement control)
        {
            Controls.Add(control);
        }

        public void VisibilityLayer(string layerId, bool visible)
        {
            foreach (var layer in Layers.Where(l => l.ID == layerId))
            {
                layer.Visible = visible;
            }
        }

        /// <summary>
        /// Centres the extent on the point and tells it to whoever listens.
        /// </summary>
        public void ZoomTo(double x, double y, double scale)
        {
            var extent = new Envelope(x - HalfExtent, y - HalfExtent, x + HalfExtent, y + HalfExtent);
            MapExtentChanged?.Invoke(extent, scale, 0);
        }
    }

    [Export(typeof(IControlManager))]
    public class ControlManager : IControlManager
    {
        private readonly Dictionary<Type, MenuControl> _menuControls = new Dictionary<Type, MenuControl>();

        public MenuControl GetMenuControl(Type type)
        {
            MenuControl menuControl;
            if (!_menuControls.TryGetValue(type, out menuControl))
            {
                menuControl = (MenuControl)Activator.CreateInstance(type);
                _menuControls[type] = menuControl;
            }
            return menuControl;
        }
    }
}

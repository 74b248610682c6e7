// The shortest host for the PassTrack plug-in (Windows only): composes it with MEF, starts it, shows the
// record toggle in its ribbon group and the track manager, and raises the positions of a GPS file as
// "gps:position" events.
// Usage: PassTrackHost <track folder> <GPS file>; a line of the GPS file is
// "longitude latitude speed-in-knots course ISO-8601-time", space separated.
using System;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GisCore;
using GisCore.Host;
using GisCore.PluginInterfaces;
using PassTrackPlugin;
using PassTrackPlugin.MenuItems;
using PassTrackPlugin.Windows;

namespace PassTrackHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var application = new Application();
            // Composed once the dispatcher runs, so the plug-in's collections take the UI thread's context.
            application.Startup += (sender, e) => Start(args[0], args[1]);
            application.Run();
        }

        private static void Start(string trackFolder, string gpsFile)
        {
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(PassTrackPlugin.PassTrackPlugin).Assembly),
                new AssemblyCatalog(typeof(MapPlugin).Assembly)));
            Application.Current.Exit += (sender, e) => container.Dispose();

            // The window first: MEF then satisfies the plug-in it imports before the window takes it as DataContext.
            var trackManagerWindow = container.GetExportedValue<TrackManagerWindow>();
            container.GetExportedValue<PassTrackPluginProperties>().PathToTrack = Path.GetFullPath(trackFolder + Path.DirectorySeparatorChar);
            var plugin = container.GetExportedValue<PassTrackPlugin.PassTrackPlugin>();
            plugin.Initialized();

            // The record toggle stands in the ribbon group it registers under, as in the host's ribbon.
            var ribbonGroup = (ItemsControl)container.GetExportedValue<IControlManager>().GetMenuControl(typeof(PassTrackRibbonGroup)).Control;
            ribbonGroup.Items.Add(container.GetExportedValue<IControlManager>().GetMenuControl(typeof(RecordPassTrackRibbonToggleButton)).Control);
            var panel = new DockPanel();
            DockPanel.SetDock(ribbonGroup, Dock.Top);
            panel.Children.Add(ribbonGroup);
            panel.Children.Add(trackManagerWindow);
            new Window { Title = plugin.Title, Content = panel }.Show();

            var positions = File.ReadAllLines(gpsFile).Where(line => line.Trim().Length > 0).Select(ToGpsPosition).ToList();
            container.GetExportedValue<IMapPlugin>().ZoomTo((double)positions[0].Data["longitude"], (double)positions[0].Data["latitude"], 0);

            var eventManager = container.GetExportedValue<PluginEventManager>();
            Task.Run(() =>
            {
                foreach (var position in positions)
                {
                    // The host itself raises the event, so there is no sending plug-in.
                    eventManager.RaiseEvent(null, position);
                    Thread.Sleep(1000);
                }
            });
        }

        private static PluginEvent ToGpsPosition(string line)
        {
            var fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var position = new PluginEvent("gps:position");
            position.Data["fix"] = true;
            position.Data["longitude"] = double.Parse(fields[0], CultureInfo.InvariantCulture);
            position.Data["latitude"] = double.Parse(fields[1], CultureInfo.InvariantCulture);
            position.Data["speed"] = double.Parse(fields[2], CultureInfo.InvariantCulture);
            position.Data["course"] = double.Parse(fields[3], CultureInfo.InvariantCulture);
            position.Data["gpstime"] = DateTime.Parse(fields[4], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return position;
        }
    }
}

using WELNEVEL.NAVIS.PluginApi;
using WELNEVEL.NAVIS.Commons;
using WELNEVEL.NAVIS.Commons.Data;
using WELNEVEL.NAVIS.NavisDb;
using NLog;
using WELNEVEL.SystemEx;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
    /// <summary>
    /// Handler signature for events that carry NewRouteEventArgs.
    /// </summary>
    public delegate void NewRouteEventArgsHandler(object sender, NewRouteEventArgs e);
}

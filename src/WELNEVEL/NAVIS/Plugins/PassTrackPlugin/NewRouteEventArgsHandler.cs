/*
 * Declares the handler signature for events that carry NewRouteEventArgs.
 */
namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
    public delegate void NewRouteEventArgsHandler(object sender, NewRouteEventArgs e);
}

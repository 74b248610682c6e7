using System;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
    /// <summary>
    /// Trida reprezentuje pripadne argumenty pri pridani nove trasy
    /// </summary>
    public class NewRouteEventArgs : EventArgs
    {
        #region public properties

        /// <summary>
        /// Set only in the constructor, so the id cannot change after the event is raised.
        /// </summary>
        int _routeId;

        /// <summary>
        /// Identifikator pridane trasy
        /// </summary>
        public int RouteId
        {
            get { return _routeId; }
        }	

        #endregion

        #region ctor

        /// <summary>
        /// Ctor (Inicializace tridy)
        /// </summary>
        /// <param name="routeId">Identifikator pridane trasy</param>
        public NewRouteEventArgs(int routeId)
        {
            // Id of the route whose addition raised the event.
            _routeId = routeId;
        }

        #endregion
    }
}

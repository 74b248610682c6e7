/*
 * Exposes the static PassTrackStaticInstace field through an instance property, so every proxy
 * instance returns the same shared object.
 */
using PassTrackPlugin.Model;

namespace PassTrackPlugin.Graphics
{	
	public class PassTrackProxy
    {
        public static object PassTrackStaticInstace;

        public object PassTrackInstance 
        { 
            get
            {
                return PassTrackStaticInstace;
            } 
        }
    }
}

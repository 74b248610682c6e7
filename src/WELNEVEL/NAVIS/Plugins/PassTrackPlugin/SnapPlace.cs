/*
 * Nearest place result: shapefile ID, name and notes, with its center in WGS84 degrees.
 */
using System;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
	public class SnapPlace
	{
		public Int32 Id { get; set; }
		public String Name { get; set; }
		public String Notes { get; set; }

		public Double Latitude { get; set; }
		public Double Longitude { get; set; }
	}
}

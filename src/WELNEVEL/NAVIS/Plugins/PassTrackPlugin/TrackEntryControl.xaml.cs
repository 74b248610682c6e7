/*
 * Code-behind for the track entry control; it only loads the XAML layout and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
	/// <summary>
    /// Interaction logic for TrackEntryControl.xaml
    /// </summary>
    public partial class TrackEntryControl : UserControl
    {
		#region Constructor
		public TrackEntryControl()
        {
			InitializeComponent();
        }
		#endregion
    }
}

/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin {
    /// <summary>
    /// Логика взаимодействия для TrackPointControl.xaml
    /// </summary>
    public partial class TrackPointControl : UserControl {
        
        public TrackPointControl () {
            InitializeComponent();
        }
    }
}

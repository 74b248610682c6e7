/*
 * A track manager panel, exported through MEF as a plugin window, binds its grids to the imported
 * PassTrackPlugin once composition completes. When a grid edit begins, the selected track's name
 * or point's description is saved. When the edit is committed, the new text and that saved value
 * go to the plugin. Double-clicking a track point centres the map on that point's coordinates.
 */
namespace PassTrackPlugin.Windows
{
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using Model;
    using NLog;

    using GisCore;
    using GisCore.PluginInterfaces;

    /// <summary>
    /// Interaction logic for TrackManagerWindow.xaml
    /// </summary>
    [Export]
    [Export(typeof(IPluginWindow))]
    public partial class TrackManagerWindow : UserControl, IPluginWindow, INotifyPropertyChanged, IPartImportsSatisfiedNotification
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the track name from before the edit, so RenameTrack gets both the new and the
        /// former name.
        /// </summary>
        private string _oldName;

        private string _oldDestription;

        public string OldName
        {
            get
            {
                return _oldName;
            }

            set
            {
                _oldName = value;

                // Raises PropertyChanged for OldName so that bindings to it refresh.
                PropertyChanged.Raise(() => OldName);
            }
        }

        public string OldDestription
        {
            get
            {
                return _oldDestription;
            }

            set
            {
                _oldDestription = value;
                PropertyChanged.Raise(() => OldDestription);
            }
        }

        /// <summary>
        /// MEF fills this import after the constructor has run, so it cannot be used during
        /// construction.
        /// </summary>
        [Import]
        private PassTrackPlugin _passTrackPlugin;

        [Import]
        private IMapPlugin _mapWindow;

        public bool IsMap => false;

        public string Title => "Track manager";

        public string Description => string.Empty;

        public BitmapSource Icon => null;

        /// <summary>
        /// The value is the runtime type name, so it is "TrackManagerWindow" unless a subclass is
        /// used.
        /// </summary>
        public string Id => GetType().Name;

        public void OnImportsSatisfied()
        {
            // DataContext is set here and not in the constructor, because _passTrackPlugin is
            // still unset until imports are satisfied.
            DataContext = _passTrackPlugin;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TrackManagerWindow()
        {
            this.InitializeComponent();
        }

        public void TracksDataGrid_OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var box = e.EditingElement as TextBox;
            // An edit cancelled with Escape renames nothing.
            if (box != null && e.EditAction == DataGridEditAction.Commit)
            {
                // The editing element is passed along with the new text and the saved old name.
                _passTrackPlugin.RenameTrack(box.Text, OldName, e.EditingElement);
            }
        }

        public void TracksDataGrid_OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var trackModel = TracksDataGrid.SelectedItem as PassTrackModel;

            // If the selected item is not a PassTrackModel, OldName keeps whatever value it had
            // from an earlier edit.
            if (trackModel != null)
            {
                OldName = trackModel.Name;
            }
        }

        private void EntryPointDataGrid_OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var point = EntryPointDataGrid.SelectedItem as TrackPoint;

            if (point != null)
            {
                // This is the description that ChangeDestription later receives as the old value.
                OldDestription = point.Description;
            }
        }

        private void EntryPointDataGrid_OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var box = e.EditingElement as TextBox;

            var point = EntryPointDataGrid.SelectedItem as TrackPoint;

            // The change is passed on only when the edit is committed, the editor is a TextBox and
            // a TrackPoint is selected; cancelled edits, other cells and empty selections are ignored.
            if (box != null && point != null && e.EditAction == DataGridEditAction.Commit)
            {
                _passTrackPlugin.ChangeDestription(box.Text, OldDestription, point);
            }


        }

        private void EntryPointDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var point = EntryPointDataGrid.SelectedItem as TrackPoint;

            // A double-click with no TrackPoint selected does nothing.
            if (point == null)
            {
                return;
            }

            _mapWindow.ZoomTo(point.PositionX, point.PositionY, 0);
        }

        private void TracksDataGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }
    }
}

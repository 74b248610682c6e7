// Stand-in for the ribbon and busy controls (Telerik.Windows.Controls): plain WPF controls that hold what
// the plug-in sets, served under the XAML namespace its markup names.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls.RibbonView;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// While busy, its content takes no input.
    /// </summary>
    public class RadBusyIndicator : ContentControl
    {
        public bool IsBusy
        {
            get { return !IsEnabled; }
            set { IsEnabled = !value; }
        }
    }

    public class RadExpander : Expander
    {
    }

    public class RadRibbonGroup : HeaderedItemsControl
    {
        public ImageSource Icon { get; set; }
    }

    public class RadRibbonToggleButton : ToggleButton
    {
        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }

        public ButtonSize Size { get; set; }

        public ImageSource LargeImage { get; set; }
    }
}

namespace Telerik.Windows.Controls.RibbonView
{
    public enum ButtonSize
    {
        Large
    }
}

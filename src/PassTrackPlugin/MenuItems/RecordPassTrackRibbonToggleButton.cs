/*
 * Registers a large "Záznam" toggle button, shown with a 32-pixel record image, inside the
 * pass-track ribbon group on the home tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GisCore;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;


namespace PassTrackPlugin.MenuItems
{
    public class RecordPassTrackRibbonToggleButton : MenuControl
    {
        protected override MenuControlRegistration GetRegistration()
        {
            // The last segment of Path has to match the Name that PassTrackRibbonGroup gives its
            // group, which is its class name.
            var reg = new MenuControlRegistration
            {
                Index = -1,
                MenuType = MenuControlType.RibbonGroup,
                Path = "HomeRibbonTab/PassTrackRibbonGroup"
            };
            return reg;
        }

        protected override FrameworkElement GetRegistrationControl()
        {
            var ribbonToggleButton = new RadRibbonToggleButton
            {
                Text = "Záznam",                
                Size = ButtonSize.Large,
                LargeImage = new BitmapImage(new Uri(@"/PassTrackPlugin;component/Images/record_32px.png", UriKind.Relative)),                
            };
            return ribbonToggleButton;
        }
    }
}

/*
 * Registers a ribbon group headed "Záznam trasy" at index 0 under the HomeRibbonTab path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using GisCore;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;

namespace PassTrackPlugin.MenuItems
{
    public class PassTrackRibbonGroup : MenuControl
    {
        protected override MenuControlRegistration GetRegistration()
        {
            var reg = new MenuControlRegistration
            {
                Path = "HomeRibbonTab/",
                Index = 0,
                MenuType = MenuControlType.RibbonGroup,
            };
            return reg;
        }

        protected override FrameworkElement GetRegistrationControl()
        {
            // Name comes from GetType().Name, so it is PassTrackRibbonGroup. Child controls use
            // that name in their registration path.
            var ribbonGroup = new RadRibbonGroup
            {
                Name = GetType().Name,
                Header = "Záznam trasy",
                Icon = null,
            };

            return ribbonGroup;
        }

    }
}

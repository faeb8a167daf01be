/*
 * Builds the route selection menu from the loaded routes. The player picks a route by name and a
 * job type, and confirming starts that route in a new fiber.
 */
using RAGENativeUI;
using RAGENativeUI.Elements;
using Rage;
using San_Andreas_TrashMaster.Enums;
using San_Andreas_TrashMaster.Routes;
using System;
using System.Collections.Generic;
using San_Andreas_TrashMaster.Util;

namespace San_Andreas_TrashMaster.Menus
{
    public static class SelectRouteMenu
    {
        public static UIMenu MainMenu;
        public static UIMenu RoutesSubMenu;

        public static UIMenuListItem RoutesListItem;
        public static UIMenuListItem JobsListItem;
        public static UIMenuItem SelectRouteItem;

        public static void Initialize()
        {
            MainMenu = new UIMenu("Select Route", "");
            MenuCommon.MenuPool.Add(MainMenu);

            // Route names keep the order of Globals.Routes, and the list starts on the first
            // route, at index 0.
            List<dynamic> routeNames = new List<dynamic>();
            foreach (var route in Globals.Routes)
            {
                routeNames.Add(route.Name);
            }
            RoutesListItem = new UIMenuListItem("Route", routeNames, 0);

            // These strings are parsed into EJobType by name when the route is selected, so they
            // must match member names of that enum exactly.
            List<dynamic> jobs = new List<dynamic>() { "Driver", "Picker" };
            JobsListItem = new UIMenuListItem("Job", jobs, 0);

            SelectRouteItem = new UIMenuItem("Select");

            MainMenu.AddItem(RoutesListItem);
            MainMenu.AddItem(JobsListItem);
            MainMenu.AddItem(SelectRouteItem);

            MainMenu.RefreshIndex();
            // This clears the bindings for the back control on this menu, so the usual back key
            // does not close it.
            MainMenu.ResetKey(RAGENativeUI.Common.MenuControls.Back);
            MainMenu.OnItemSelect += MainMenu_OnItemSelect;

            Logger.LogTrivial($"{nameof(SelectRouteMenu)} initialized");
        }

        private static void MainMenu_OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            if (sender == MainMenu && selectedItem == SelectRouteItem)
            {
                // The displayed name is also the key that GetRouteFromNameProperty uses to find
                // the route object.
                Game.DisplaySubtitle("Route selected: ~b~" + RoutesListItem.IndexToItem(RoutesListItem.Index).ToString(), 2500);

                MainMenu.Visible = false;
                // The menu is hidden first. StartRoute then runs in its own fiber so this handler
                // returns at once to menu processing.
                GameFiber.StartNew(delegate { Job.StartRoute(Route.GetRouteFromNameProperty(RoutesListItem.IndexToItem(RoutesListItem.Index).ToString()), (EJobType)Enum.Parse(typeof(EJobType), JobsListItem.IndexToItem(JobsListItem.Index))); });
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RAGENativeUI;
using RAGENativeUI.Elements;
using Rage;
using San_Andreas_TrashMaster.Routes;

namespace San_Andreas_TrashMaster.Menus
{
    /// <summary>
    /// Route creator opened with the creator key. Each instance builds one new route from the
    /// player's positions and saves it as a file in the Routes folder, which the next load offers.
    /// </summary>
    public class CreatorRouteMenu
    {
        /// <summary>
        /// The creator opened last; a new one hides it, so only one route is built at a time.
        /// </summary>
        private static UIMenu _openedMenu;

        public UIMenu RouteMenu;
        public UIMenuItem AddStopItem;
        public UIMenuItem AddTrashBagPointItem;
        public UIMenuItem SaveRouteItem;

        private RouteBase _route;

        public CreatorRouteMenu()
        {
            // The same money values that Route.CreateDefaultFile writes.
            _route = new RouteBase
            {
                MoneyForTruckFullHealth = 200,
                MoneyPerHour = 12,
                MoneyPerTrashBag = 4,
                Stops = new List<StopBase>()
            };

            RouteMenu = new UIMenu("Route Creator", "New route");
            AddStopItem = new UIMenuItem("Add stop", "Adds a stop at your position");
            AddTrashBagPointItem = new UIMenuItem("Add trash bag point", "Adds a trash bag point at your position to the last stop");
            SaveRouteItem = new UIMenuItem("Save route", "Saves the route in the Routes folder");
            RouteMenu.AddItem(AddStopItem);
            RouteMenu.AddItem(AddTrashBagPointItem);
            RouteMenu.AddItem(SaveRouteItem);
            RouteMenu.RefreshIndex();

            MenuCommon.MenuPool.Add(RouteMenu);
            RouteMenu.OnItemSelect += RouteMenu_OnItemSelect;

            if (_openedMenu != null) _openedMenu.Visible = false;
            _openedMenu = RouteMenu;
        }

        private void RouteMenu_OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            Vector3 position = Game.LocalPlayer.Character.Position;

            if (selectedItem == AddStopItem)
            {
                _route.Stops.Add(new StopBase { BlipPosition = position, TrashBagsSpawnPosition = new List<Vector3>() });
                Game.DisplaySubtitle("Stop " + _route.Stops.Count + " added", 2000);
            }
            else if (selectedItem == AddTrashBagPointItem)
            {
                if (_route.Stops.Count == 0)
                {
                    Game.DisplaySubtitle("Add a stop before its trash bag points", 2500);
                    return;
                }

                _route.Stops.Last().TrashBagsSpawnPosition.Add(position);
                Game.DisplaySubtitle("Trash bag point added to stop " + _route.Stops.Count, 2000);
            }
            else if (selectedItem == SaveRouteItem)
            {
                // Route.Start needs at least one stop.
                if (_route.Stops.Count == 0)
                {
                    Game.DisplaySubtitle("Add at least one stop before saving the route", 2500);
                    return;
                }

                // The Select Route menu finds a route by its Name, so both the name and the file
                // must be new.
                int number = 1;
                while (Globals.Routes.Any(r => string.Equals(r.Name, "Custom route " + number, StringComparison.OrdinalIgnoreCase)) ||
                       File.Exists("Plugins/SanAndreasTrashMaster/Routes/CustomRoute" + number + ".xml"))
                {
                    number++;
                }

                _route.Name = "Custom route " + number;
                XMLParser.SaveToXML(_route, "Routes/CustomRoute" + number);
                Game.DisplayNotification("~g~San Andreas TrashMaster:~n~Route saved as ~b~" + _route.Name + "~s~ in Routes/CustomRoute" + number + ".xml, offered on the next load");
                RouteMenu.Visible = false;
            }
        }
    }
}

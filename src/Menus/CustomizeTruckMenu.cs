/*
 * Builds the showroom menus that let the player buy a paint color or an engine upgrade for the
 * trash truck. The main menu opens a color submenu and an engine submenu, and each lists every
 * value of its enum, with item text made from the enum name by turning underscores into spaces.
 * Handlers turn the text back into the enum by reversing that swap. Scrolling through colors
 * previews the color on the garage's ShowTruck, and scrolling through engines shows the price. A
 * purchase deducts money, writes the choice into the save settings and moves the tick badge.
 * Closing the main menu calls the garage's ExitShowroom.
 */
using System.Drawing;
using RAGENativeUI;
using RAGENativeUI.Elements;
using Rage;
using San_Andreas_TrashMaster.Enums;
using San_Andreas_TrashMaster.Garage;
using San_Andreas_TrashMaster.Util;

namespace San_Andreas_TrashMaster.Menus
{
    public class CustomizeTruckMenu
    {
        public UIMenu MainMenu;
        public UIMenuItem OpenColorMenuItem;
        public UIMenuItem OpenSpeedUpgradeMenuItem;
        public UIMenuItem OpenHornMenuItem;
        public UIMenuItem OpenLightsMenuItem;

        public UIMenu ColorMenu;
        public UIMenu SpeedUpgradeMenu;
        public UIMenu HornMenu;

        private Garage.Garage _garage;

        /// <summary>
        /// Each of these holds the item that currently shows the tick, which marks the saved
        /// choice. Selecting the ticked item again is ignored, so it cannot be bought twice.
        /// </summary>
        private UIMenuItem _colorItemWithBadge;

        private UIMenuItem _speedUpgradeItemWithBadge;

        public CustomizeTruckMenu(Garage.Garage garage)
        {
            _garage = garage;

            #region MainMenu

            MainMenu = new UIMenu("", "", new Point(0, 0), "shopui_title_carmod", "shopui_title_carmod");
            OpenColorMenuItem = new UIMenuItem("Color", "Set the color of your trash trucks");
            OpenSpeedUpgradeMenuItem = new UIMenuItem("Engine", "Upgrade the engine of your trash trucks");
            OpenLightsMenuItem = new UIMenuItem("Lights", "Improved night time visibility and decorative lighting");
            MainMenu.AddItem(OpenColorMenuItem);
            MainMenu.AddItem(OpenSpeedUpgradeMenuItem);
            MainMenu.AddItem(OpenLightsMenuItem);
            MainMenu.RefreshIndex();

            #endregion

            #region ColorMenu

            // The subtitle shows the flat paint price. Every color costs the same.
            ColorMenu = new UIMenu("", "Paint Cost: " + _garage.PaintCost + "$", new Point(0, 0), "shopui_title_carmod", "shopui_title_carmod");

            foreach (EPaint color in EPaint.GetValues(typeof(EPaint)))
            {
                UIMenuItem item = new UIMenuItem(color.ToString().Replace("_", " "), "");

                // The saved color gets the tick when the menu is built, so the badge matches the
                // save before any purchase.
                if (color == SaveFunct.SaveInstance.TruckSettings.Color)
                {
                    item.SetRightBadge(UIMenuItem.BadgeStyle.Tick);
                    _colorItemWithBadge = item;
                }

                ColorMenu.AddItem(item);
            }

            ColorMenu.RefreshIndex();

            #endregion

            #region SpeedUpgradeMenu

            // The engine subtitle starts with the base price, but the index-change handler
            // replaces it with the price of the highlighted upgrade.
            SpeedUpgradeMenu = new UIMenu("", "Engine Upgrade Cost: " + _garage.SpeedUpgradeCost + "$", new Point(0, 0), "shopui_title_carmod", "shopui_title_carmod");

            foreach (ESpeedUpgrades upgrade in ESpeedUpgrades.GetValues(typeof(ESpeedUpgrades)))
            {
                UIMenuItem item = new UIMenuItem(upgrade.ToString().Replace("_", " "), "");

                if (upgrade == SaveFunct.SaveInstance.TruckSettings.SpeedUpgrade)
                {
                    item.SetRightBadge(UIMenuItem.BadgeStyle.Tick);
                    _speedUpgradeItemWithBadge = item;
                }

                SpeedUpgradeMenu.AddItem(item);
            }
            SpeedUpgradeMenu.RefreshIndex();

            #endregion

            MainMenu.BindMenuToItem(ColorMenu, OpenColorMenuItem);
            MainMenu.BindMenuToItem(SpeedUpgradeMenu, OpenSpeedUpgradeMenuItem);

            // All three menus must join the shared pool, because MenuCommon's per-frame
            // ProcessMenus is what draws them and raises their events.
            MenuCommon.MenuPool.Add(MainMenu);
            MenuCommon.MenuPool.Add(ColorMenu);
            MenuCommon.MenuPool.Add(SpeedUpgradeMenu);

            MainMenu.OnMenuClose += MainMenu_OnMenuClose;
            ColorMenu.OnIndexChange += ColorMenu_OnIndexChange;
            ColorMenu.OnItemSelect += ColorMenu_OnItemSelect;
            SpeedUpgradeMenu.OnIndexChange += SpeedUpgradeMenu_OnIndexChange;
            SpeedUpgradeMenu.OnItemSelect += SpeedUpgradeMenu_OnItemSelect;
        }

        /// <summary>
        /// The purchase runs in a new fiber so the handler returns at once to menu processing.
        /// </summary>
        private void SpeedUpgradeMenu_OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            if (sender == SpeedUpgradeMenu && selectedItem != _speedUpgradeItemWithBadge)
            {
                GameFiber.StartNew(
                delegate
                {
                    ESpeedUpgrades upgradeSelected =
                      (ESpeedUpgrades)ESpeedUpgrades.Parse(typeof(ESpeedUpgrades), selectedItem.Text.Replace(" ", "_"));
                    // The price scales with the enum's underlying value. For example, an upgrade
                    // whose value is 3, at the default garage's 999.99, costs 2999.97. A value of
                    // 0 costs nothing.
                    float upgradeCost = _garage.SpeedUpgradeCost * (int)upgradeSelected;

                    // Money must be strictly greater than the cost, so an exact balance is
                    // refused.
                    if (Globals.Money > upgradeCost)
                    {
                        // Rounding to two places keeps float error out of the balance. For
                        // example, 5000 − 999.99 is stored as 4000.01.
                        Globals.Money =
                          (float)
                          System.Math.Round(Globals.Money - upgradeCost, 2);

                        RAGENativeUI.Common.PlaySound("PICK_UP", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                        Game.DisplaySubtitle("~g~-" + upgradeCost + "$", 1000);

                        SaveFunct.SaveInstance.TruckSettings.SpeedUpgrade = (ESpeedUpgrades)ESpeedUpgrades.Parse(typeof(ESpeedUpgrades), selectedItem.Text.Replace(" ", "_"));

                        // The old tick is cleared before the reference moves, so only one item is
                        // ticked at a time.
                        _speedUpgradeItemWithBadge.SetRightBadge(UIMenuItem.BadgeStyle.None);
                        _speedUpgradeItemWithBadge = selectedItem;
                        _speedUpgradeItemWithBadge.SetRightBadge(UIMenuItem.BadgeStyle.Tick);

                        return;
                    }
                    else
                        Game.DisplaySubtitle("Come back when you have more money", 2250);
                });
            }
        }

        private void SpeedUpgradeMenu_OnIndexChange(UIMenu sender, int newIndex)
        {
            if (sender == SpeedUpgradeMenu)
            {
                string itemText = SpeedUpgradeMenu.MenuItems[newIndex].Text.Replace(" ", "_");
                ESpeedUpgrades upgradeSelected =
                  (ESpeedUpgrades)ESpeedUpgrades.Parse(typeof(ESpeedUpgrades), itemText);

                // The price here uses the same formula as the purchase, so the price shown matches
                // the amount deducted.
                SpeedUpgradeMenu.Subtitle.Caption = "Cost: " + (_garage.SpeedUpgradeCost *
                                                               (int)upgradeSelected) + "$";
            }
        }

        private void ColorMenu_OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index)
        {
            if (sender == ColorMenu && selectedItem != _colorItemWithBadge)
            {
                GameFiber.StartNew(
                  delegate
                  {
                      if (Globals.Money > _garage.PaintCost)
                      {
                          // The truck was already previewed in this color by the index handler.
                          // Setting it again here keeps the same secondary color.
                          _garage.ShowTruck.SetColors((EPaint)EPaint.Parse(typeof(EPaint), selectedItem.Text.Replace(" ", "_")), _garage.ShowTruck.GetColors().SecondaryColor);
                          Globals.Money =
                            (float)
                            System.Math.Round(Globals.Money - _garage.PaintCost, 2);

                          RAGENativeUI.Common.PlaySound("PICK_UP", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                          Game.DisplaySubtitle("~g~-" + _garage.PaintCost + "$", 1000);

                          SaveFunct.SaveInstance.TruckSettings.Color = (EPaint)EPaint.Parse(typeof(EPaint), selectedItem.Text.Replace(" ", "_"));

                          _colorItemWithBadge.SetRightBadge(UIMenuItem.BadgeStyle.None);
                          _colorItemWithBadge = selectedItem;
                          _colorItemWithBadge.SetRightBadge(UIMenuItem.BadgeStyle.Tick);

                          return;
                      }
                      else
                          Game.DisplaySubtitle("Come back when you have more money", 2250);
                  });
            }
        }

        private void ColorMenu_OnIndexChange(UIMenu sender, int newIndex)
        {
            if (sender == ColorMenu)
            {
                string itemText = ColorMenu.MenuItems[newIndex].Text.Replace(" ", "_");
                EPaint colorSelected =
                  (EPaint)EPaint.Parse(typeof(EPaint), itemText);

                // This is only a preview. The save is not changed, and the showroom truck is
                // deleted when the menu closes.
                _garage.ShowTruck.SetColors(colorSelected, _garage.ShowTruck.GetColors().SecondaryColor);
            }
        }

        private void MainMenu_OnMenuClose(UIMenu sender)
        {
            if (sender == MainMenu)
            {
                GameFiber.StartNew(delegate
                {
                    // ExitShowroom sleeps, so it must run in its own fiber rather than in the
                    // close event.
                    _garage.ExitShowroom();
                });
            }
        }
    }
}

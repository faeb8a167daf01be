/*
 * Plays each plugin feature end to end: a test makes a fresh GameFolder, may write or edit plugin
 * XML files, runs the host with a typed command script, then asserts on the printed lines and on
 * the save and settings files left behind. Several tests run the host twice on one folder: the
 * first run writes Save.xml and Settings.xml, which the test edits before the second. Scripts are
 * built by prefixing the shared OnDuty or RouteStarted commands, so the test's own commands start
 * from the state those prefixes leave.
 */
using System.IO;
using System.Linq;
using Xunit;
using static SanAndreasTrashMaster.Tests.GameFolder;

namespace SanAndreasTrashMaster.Tests
{
    /// <summary>
    /// One test for each job the plugin offers, run as a player runs it: the plugin loaded by the
    /// host stand-in and driven by typed commands.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Load()
        {
            using (var game = new GameFolder())
            {
                // Adds a base and a garage beside the shipped files, so the loaded counts below
                // include them, and their blips at (120, 200, 30) and (50, 60, 70) show they were
                // read.
                game.WriteBase("Depot", 600, Xyz(100, 200, 30), Xyz(120, 200, 30));
                game.Write("Garages/Shop.xml", "<Garage><BlipPosition>" + Xyz(50, 60, 70) + "</BlipPosition><PaintCost>1</PaintCost></Garage>");
                // The first run finds no save or settings file, so the file checks below test what
                // the plugin writes by default.
                string first = game.Run("state");
                Assert.Contains("[log] 5 bases loaded\n[log] 3 garages loaded", first);
                Assert.Contains("[log] San Andreas TrashMaster Loaded!\n[log] Current version: 1.0.0.0", first);
                Assert.Contains("[state] 2 trash2 (-430.00, -1702.96, 19.00) heading 218.0 colours 85/0", first);
                Assert.Contains("[state] blip Garage White (-429.00, -1728.11, 19.78)", first);
                Assert.Contains("[state] blip Garage ff232323 (120.00, 200.00, 30.00)", first);
                Assert.Contains("[state] blip 402 White (50.00, 60.00, 70.00)", first);
                string save = game.Read("Save/Save.xml");
                Assert.Contains("<Money>0</Money>", save);
                Assert.Contains("<string>Recycling Salvage &amp; Strap</string>", save);
                Assert.Contains("<Color>Worn_Dark_Blue</Color>\n    <SpeedUpgrade>Stock</SpeedUpgrade>", save.Replace("\r\n", "\n"));
                Assert.Contains("<InteractionKey>E</InteractionKey>", game.Read("Settings/Settings.xml"));

                // Listing Depot under OwnedBases makes the second run load an existing save, and
                // the Depot entrance blip then prints as White rather than ff232323.
                game.Edit("Save/Save.xml", "</OwnedBases>", "<string>Depot</string></OwnedBases>");
                string later = game.Run("state");
                Assert.DoesNotContain("creating new save", later);
                Assert.Contains("[state] blip Garage White (120.00, 200.00, 30.00)", later);
            }

            // Without Routes/Default.xml the plugin reports that no routes are loaded and unloads
            // before its Loaded! line.
            using (var game = new GameFolder(shippedRoute: false))
            {
                string output = game.Run("wait 2000", "console TrashMasterGoOnDuty");
                Assert.Contains("[notification] ~g~San Andreas TrashMaster:~n~No routes loaded, download the plugin again", output);
                Assert.Contains("[host] plugin unloaded", output);
                Assert.DoesNotContain("Loaded!", output);
            }
        }

        [Fact]
        public void GoOnDuty()
        {
            using (var game = new GameFolder())
            {
                string output = game.Run(DefaultBaseEntrance, "wait 100", "button DPadDown", "wait 100", "key E", "wait 25000");
                Assert.Contains("[help] Press ~b~E~s~ to go on duty\n[help] Press ~b~DPadRight~s~ to go on duty\n[help] Press ~b~E~s~ to go on duty", output);
                // The 25000 ms wait covers the intro screens shown with cinematics on.
                Assert.Contains("[screen]\n  San Andreas TrashMaster\n  by Dana Whitfield\n", output);
                Assert.Contains("[help] Press ~b~E~s~ to start a route", output);
            }
        }

        [Fact]
        public void BuyBase()
        {
            using (var game = new GameFolder())
            {
                game.WriteBase("Depot", 600, Xyz(100, 200, 30), Xyz(120, 200, 30));
                // An empty run only creates the save, so that the money can be edited before the
                // run that buys.
                game.Run();
                game.Edit("Save/Save.xml", "<Money>0</Money>", "<Money>1000</Money>");
                // The first teleport stands at a dearer base to get the refusal, then the second
                // stands at the Depot entrance with 1000 money.
                string output = game.Run(OnDuty.Concat(new[]
                {
                    "tp -349.58 -1569.72 25.23", "wait 100", "key E", "wait 1000", "tp 120 200 30", "wait 100", "key E", "wait 30000", "state"
                }).ToArray());
                Assert.Contains("[help] Press ~b~E~s~ to buy this base.~n~Price: 4999.99$\n[subtitle] You don't have enough money", output);
                Assert.Contains("[state] blip GarbageTruck White (100.00, 200.00, 30.00)\n[state] blip Garage White (120.00, 200.00, 30.00)", output);
                // 1000 minus the Depot price of 600 leaves 400.
                Assert.Contains("<Money>400</Money>", game.Read("Save/Save.xml"));
                Assert.Contains("<string>Depot</string>", game.Read("Save/Save.xml"));

                // A fresh run on the same folder still shows the Depot as owned, so the purchase
                // was saved and not only held in memory.
                Assert.Contains("[state] blip Garage White (120.00, 200.00, 30.00)", game.Run("state"));
            }
        }

        [Fact]
        public void StartRoute()
        {
            using (var game = new GameFolder())
            {
                // FrontendDown moves to the Job row, FrontendRight turns Driver into Picker, and
                // FrontendCancel is sent to check that it does not close the menu.
                string output = game.Run(OnDuty.Concat(new[]
                {
                    DefaultBaseEntrance, "wait 100", "key E", "wait 25000", "control FrontendDown", "control FrontendRight", "control FrontendCancel"
                }).ToArray());
                Assert.Contains("[screen]\n  San Andreas TrashMaster\n  Recycling Salvage & Strap\n", output);
                Assert.Contains("[screen]\n  Select Route\n  [gradient_nav] Route < Default route >\n  Job < Driver >\n  Select\n", output);
                // The menu cannot be left without choosing a route.
                Assert.EndsWith("[screen]\n  Select Route\n  Route < Default route >\n  [gradient_nav] Job < Picker >\n  Select\n", output);
            }
        }

        [Fact]
        public void Driver()
        {
            using (var game = new GameFolder())
            {
                // Drives to both stops of the shipped route, pressing T at the first, then back to
                // the base spawn point to end the route and accept the results screen.
                string output = game.Run(RouteStarted(picker: false).Concat(new[]
                {
                    "drive -320 -1607 21", "wait 1000", "key T", "wait 200000", "drive -267 -1402 31", "wait 200000",
                    "drive -430 -1702.96 19", "wait 5000", "control FrontendAccept", "wait 10000", "state"
                }).ToArray());
                Assert.Contains("[subtitle] Close the back of the truck and go to the ~y~next stop", output);
                Assert.Contains("  route completed\n  Default route\n  Job Driver\n", output);
                Assert.Contains("  Truck health/Money recieved 100% / 200$\n", output);
                // The route pays MoneyPerHour, 12, for each hour spent on it.
                float minutes = Number(output, @"Time spent/Money recieved ([0-9.]+)min"), pay = Number(output, @"min / ([0-9.]+)\$");
                Assert.InRange(pay, minutes / 5 - 0.01f, minutes / 5 + 0.01f);
                // Only the output after the last screen clear is checked, so crew ped lines
                // printed earlier in the route do not count.
                string after = output.Substring(output.LastIndexOf("[screen] clear"));
                Assert.DoesNotMatch(@"\[state\] \d+ s_m_y_garbage", after);
                // After the route the truck is back at its spawn point and heading.
                Assert.Contains("trash2 (-430.00, -1702.96, 19.00) heading 218.0", after);
                string save = game.Read("Save/Save.xml");
                Assert.Contains("<PlayedTimesAsDriver>1</PlayedTimesAsDriver>", save);
                // The 200 for full truck health plus a time pay below 1 puts the saved money
                // between 200 and 201.
                Assert.InRange(Number(save, "<Money>([0-9.]+)</Money>"), 200f, 201f);
            }
        }

        [Fact]
        public void Picker()
        {
            using (var game = new GameFolder())
            {
                // One stop near the base whose thirty bag points lie at one place, so bags are there.
                string points = string.Concat(Enumerable.Repeat("<Vector3>" + Xyz(-396, -1688, 19) + "</Vector3>", 30));
                // Replaces the shipped route with one close stop paying 4 a bag, so a single bag's
                // pay reads as 4 on the results screen.
                game.Write("Routes/Default.xml", "<RouteBase><Stops><StopBase><TrashBagsSpawnPosition>" + points + "</TrashBagsSpawnPosition><BlipPosition>" +
                    Xyz(-398, -1686, 19) + "</BlipPosition></StopBase></Stops><MoneyPerHour>12</MoneyPerHour><MoneyPerTrashBag>4</MoneyPerTrashBag>" +
                    "<MoneyForTruckFullHealth>200</MoneyForTruckFullHealth><Name>Near route</Name></RouteBase>");
                // The picker walks to the bag points, takes a bag with E, and drops it at the
                // truck with a second E; the long wait then lets the route run out before the
                // results are accepted.
                string output = game.Run(RouteStarted(picker: true).Concat(new[]
                {
                    "wait 5000", "tp -396 -1688 19", "key E", "wait 1000", "tp 2 0 -6.525 0", "key E", "wait 400000",
                    "control Enter", "wait 40000", "control FrontendAccept", "wait 10000"
                }).ToArray());
                Assert.Contains("[subtitle] Pick up the ~g~trash~s~ and drop it in the truck", output);
                Assert.Contains("  Job Picker\n", output);
                // One bag at 4 a bag gives 4.
                Assert.Contains("  Trash bags/Money recieved 1 bags / 4$\n", output);
                Assert.Contains("<PlayedTimesAsPicker>1</PlayedTimesAsPicker>", game.Read("Save/Save.xml"));
            }
        }

        [Fact]
        public void Stats()
        {
            using (var game = new GameFolder())
            {
                // LControlKey opens the stats screen and DPadDown closes it, so the output ends
                // with a cleared screen.
                string output = game.Run(OnDuty.Concat(new[] { "key LControlKey", "wait 100", "button DPadDown", "wait 100" }).ToArray());
                // Only the start of the time played is matched, as its seconds depend on how long
                // the run took.
                Assert.Contains("[screen]\n  TRASHMASTER STATS\n  Money:  ~g~0$\n  Time played:  ~y~00:00:", output);
                Assert.Contains("  Played times as driver:  ~y~0\n  Played times as picker:  ~y~0\n", output);
                Assert.EndsWith("[screen] clear\n", output);
            }
        }

        [Fact]
        public void Garage()
        {
            using (var game = new GameFolder())
            {
                // An empty run creates the save so its money can be set to 5000 before the garage
                // run.
                game.Run();
                game.Edit("Save/Save.xml", "<Money>0</Money>", "<Money>5000</Money>");
                string output = game.Run(OnDuty.Concat(new[]
                {
                    "tp -364.27 -131.9 38.68", "wait 100", "key E", "wait 8000",
                    // Colour: the second paint, previewed and bought.
                    "control FrontendAccept", "control FrontendDown", "control FrontendAccept", "wait 100", "control FrontendCancel",
                    // Engine: level 1 is bought, level 2 costs more than is left.
                    "control FrontendDown", "control FrontendAccept", "control FrontendDown", "control FrontendAccept", "wait 100",
                    "control FrontendDown", "control FrontendAccept", "wait 100", "control FrontendCancel", "control FrontendCancel", "wait 10000", "state"
                }).ToArray());
                Assert.Contains("  [shopui_title_carmod]\n  [gradient_nav] Color\n  Engine\n  Lights\n", output);
                // 5000 less the paint's 1999.95 leaves 3000.05; the engine level 1 at 1999.98 then
                // leaves 1000.07, which is below the level 2 cost and matches the saved money.
                Assert.Contains("[subtitle] ~g~-1999.95$", output);
                Assert.Contains("  [gradient_nav] Metallic Graphite Black [shop_tick_icon]\n", output);
                Assert.Contains("  Cost: 1999.98$\n", output);
                Assert.Contains("[subtitle] Come back when you have more money", output);
                // The new colour index and top speed show both purchases were applied to the
                // spawned truck.
                Assert.Contains("trash2 (-430.00, -1702.96, 19.00) heading 218.0 colours 1/0 top speed 60", output);
                string save = game.Read("Save/Save.xml");
                Assert.Contains("<Money>1000.07</Money>", save);
                Assert.Contains("<Color>Metallic_Graphite_Black</Color>", save);
                Assert.Contains("<SpeedUpgrade>EMS_Upgrade_Level_1</SpeedUpgrade>", save);
            }
        }

        [Fact]
        public void Unstuck()
        {
            using (var game = new GameFolder())
            {
                // F10 held 300 ms, then 1000 ms; only the longer hold moves the truck.
                string output = game.Run(RouteStarted(picker: false).Concat(new[] { "key F10 300", "state", "key F10 1000", "state" }).ToArray());
                // Everything printed before the teleport notification belongs to the short press,
                // when the truck still stands at its spawn point.
                string shortPress = output.Substring(0, output.IndexOf("[notification] ~r~Teleporting truck to closest valid position..."));
                Assert.Contains("[state] 2 trash2 (-430.00, -1702.96, 19.00) heading 218.0", shortPress);
                Assert.Contains("[state] 2 trash2 (-430.00, -1702.96, 20.00) heading 0.0", output);
            }
        }

        [Fact]
        public void Respawn()
        {
            using (var game = new GameFolder())
            {
                // The player is killed away from any base and, after three seconds, is expected
                // alive at the asserted point in the garbage uniform model.
                string output = game.Run(OnDuty.Concat(new[] { "tp 1500 -2100 76", "kill", "wait 3000", "state" }).ToArray());
                Assert.Contains("[state] player s_m_y_garbage (1515.64, -2138.07, 76.76) heading 0.0 alive", output);
            }
        }

        [Fact]
        public void RouteCreator()
        {
            using (var game = new GameFolder())
            {
                // Enables the creator, then in one run tries to add bag points and to save before
                // any stop exists, which gives the two warnings, and then builds and saves two
                // routes.
                string output = game.Run("console TrashMasterEnableCreator true", "key F8", "control FrontendDown", "control FrontendAccept",
                    "control FrontendDown", "control FrontendAccept", "tp -380 -1690 19", "control FrontendDown", "control FrontendAccept",
                    "tp -381 -1692 19", "control FrontendDown", "control FrontendAccept", "tp -300 -1600 20", "control FrontendUp",
                    "control FrontendAccept", "tp -302 -1601 20", "control FrontendDown", "control FrontendAccept", "control FrontendDown",
                    "control FrontendAccept", "key F8", "control FrontendAccept", "control FrontendUp", "control FrontendAccept");
                Assert.Contains("[subtitle] Add a stop before its trash bag points", output);
                Assert.Contains("[subtitle] Add at least one stop before saving the route", output);
                Assert.Contains("Route saved as ~b~Custom route 1~s~", output);
                Assert.Contains("Route saved as ~b~Custom route 2~s~", output);
                string saved = game.Read("Routes/CustomRoute1.xml");
                // The second teleport's point is saved as a bag point and the third's as the next
                // stop's blip; the Replace calls rebuild the indented XML lines the serializer
                // writes.
                Assert.Contains("<Vector3>\n          " + Xyz(-381, -1692, 19).Replace("><", ">\n          <") + "\n        </Vector3>", saved.Replace("\r\n", "\n"));
                Assert.Contains("<BlipPosition>\n        " + Xyz(-300, -1600, 20).Replace("><", ">\n        <"), saved.Replace("\r\n", "\n"));

                // Deleting the shipped route and the second custom route leaves Custom route 1 as
                // the only route, so the Select Route menu opens on it.
                File.Delete(game.PluginPath("Routes/Default.xml"));
                File.Delete(game.PluginPath("Routes/CustomRoute2.xml"));
                string route = game.Run(RouteStarted(picker: false).Concat(new[] { "state", "drive -380 -1690 19", "key T", "wait 60000", "state" }).ToArray());
                Assert.Contains("  [gradient_nav] Route < Custom route 1 >\n", route);
                // Both stops of the created route show as yellow route blips once the route
                // starts.
                Assert.Contains("[state] blip Standard Yellow (-380.00, -1690.00, 19.00) route", route);
                Assert.Contains("[state] blip Standard Yellow (-300.00, -1600.00, 20.00) route", route);
            }
        }

        [Fact]
        public void Settings()
        {
            using (var game = new GameFolder())
            {
                // An empty run writes Settings.xml with its defaults so the two values can be
                // edited.
                game.Run();
                game.Edit("Settings/Settings.xml", "<InteractionKey>E</InteractionKey>", "<InteractionKey>G</InteractionKey>");
                game.Edit("Settings/Settings.xml", "<ShowCinematics>true</ShowCinematics>", "<ShowCinematics>false</ShowCinematics>");
                // With cinematics off no intro screens are shown, so 11000 ms is enough to reach
                // the route hint.
                string output = game.Run(DefaultBaseEntrance, "wait 100", "key G", "wait 11000");
                Assert.Contains("[help] Press ~b~G~s~ to go on duty", output);
                Assert.DoesNotContain("by Dana Whitfield", output);
                // The output ends on the route hint, so nothing follows going on duty in this run.
                Assert.EndsWith("[help] Press ~b~G~s~ to start a route\n", output);
            }
        }

        [Fact]
        public void Autosave()
        {
            using (var game = new GameFolder())
            {
                game.Run();
                // With a 30 second interval, the 25 second wait in OnDuty plus 40 seconds more
                // gives exactly two Saving lines.
                game.Edit("Settings/Settings.xml", "<AutoSaveWaitTime>180</AutoSaveWaitTime>", "<AutoSaveWaitTime>30</AutoSaveWaitTime>");
                string output = game.Run(OnDuty.Concat(new[] { "wait 40000" }).ToArray());
                Assert.Equal(2, output.Split('\n').Count(l => l == "[log] Saving"));
                string save = game.Read("Save/Save.xml").Replace("\r\n", "\n");
                // The second save, a minute in, holds the play time counted up to it.
                Assert.InRange(Number(save, "<Seconds>([0-9]+)</Seconds>"), 50f, 59f);
                // Money is still 0, so autosaving writes the play time without changing other
                // values.
                Assert.Contains("<Money>0</Money>", save);
            }
        }
    }
}

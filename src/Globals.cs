/*
 * Holds the plugin's shared state in static fields and loads, spawns and tears down the world
 * objects that state describes. The loaders fill Settings, Bases, Routes and Garages from XML
 * under Plugins/SanAndreasTrashMaster, putting the built-in default bases and garages ahead of
 * file entries. CreateBases and CreateGarages then place trucks, blips and markers for those
 * lists, and the CleanUp methods remove them. BuyBase records ownership in the save instance,
 * plays a camera sequence and rebuilds every base by calling CleanUpBases and then CreateBases.
 * GlobalFrameRender reads Bases and Garages without a null check, so both loaders must run before
 * it is attached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RAGENativeUI;
using RAGENativeUI.Elements;
using Rage;
using Rage.Native;
using San_Andreas_TrashMaster.Bases;
using San_Andreas_TrashMaster.Entities.Peds;
using San_Andreas_TrashMaster.Entities.Vehicles;
using San_Andreas_TrashMaster.Enums;
using San_Andreas_TrashMaster.Garage;
using San_Andreas_TrashMaster.Menus;
using San_Andreas_TrashMaster.Routes;
using San_Andreas_TrashMaster.Util;

namespace San_Andreas_TrashMaster
{
    #region Global Stuff

    public static class Globals
    {
        /// <summary>
        /// The shared generator is seeded from a second Random, which is itself seeded from a
        /// third, so one instance serves the whole plugin.
        /// </summary>
        public static Random Random = new Random(new Random(new Random().Next(-99999, 99999)).Next(-2147483647, 2147483646));
        /// <summary>
        /// Job.Picker fills Driver and Companion, and Job.Driver fills Companion and Companion2, so
        /// which of these fields are set depends on JobSelected.
        /// </summary>
        public static GarbageMan Driver;
        public static GarbageMan Companion;
        public static GarbageMan Companion2;
        /// <summary>
        /// Job.Initialize sets this to the chosen base's truck, and Driver and Picker warp the AI
        /// crew into it.
        /// </summary>
        public static TrashTruck TruckUsed;
        public static List<Route> Routes;
        public static List<Base> Bases;
        public static List<San_Andreas_TrashMaster.Garage.Garage> Garages;
        public static bool OnDuty;
        public static bool ShowStats;
        public static EJobType JobSelected;
        public static bool IsCreatorActive;
        /// <summary>
        /// StartRoute sets this to true together with JobSelected.
        /// </summary>
        public static bool IsRouteActive;
        public static float Money;
        public static int TimesAsDriver;
        public static int TimesAsPicker;
        public static TruckSettings TruckSettings;
        public static Stats Stats;

        /// <summary>
        /// Job.Initialize and Job.GoOnDuty assign this group to the player character.
        /// </summary>
        public static RelationshipGroup RelationGroup = new RelationshipGroup("GARBAGEMEN");

        public static string GarbageAnimationDictionary = "missfbi4prepp1";
        public static string PickUpGarbageAnimationName = "_bag_pickup_garbage_man";
        public static string IdleGarbageAnimationName = "_idle_garbage_man";
        public static string ThrowGarbageAnimationName = "_bag_throw_garbage_man";

        public static bool IsSomeoneDroppingTrash = false;

        public static Settings Settings;

        public static List<object> MoneyList;

        #region Loaders

        /// <summary>
        /// Reads Settings.xml, or writes defaults when it is absent; any failure is notified and
        /// logged, and the plugin unloads rather than run without Settings.
        /// </summary>
        public static void LoadSettings()
        {
            try {
                // The folder is created first so that CreateDefaultSettings can write its file
                // there.
                if (!Directory.Exists("Plugins/SanAndreasTrashMaster/Settings")) Directory.CreateDirectory("Plugins/SanAndreasTrashMaster/Settings");

                string path = "Plugins/SanAndreasTrashMaster/Settings/Settings.xml";

                if (File.Exists(path)) {
                    // XMLParser takes a path relative to the plugin folder and without extension,
                    // so "Settings/Settings" maps to the full path above.
                    Settings = XMLParser.LoadFromXML<Settings>("Settings/" + Path.GetFileNameWithoutExtension(path));
                } else {
                    Game.DisplayNotification("~g~San Andreas TrashMaster: Settings file doesn't exists, creating new default settings file");
                    Logger.LogTrivial("Creating default settings");
                    // This call both assigns Settings and writes it to disk, so Settings is set on
                    // both branches.
                    CreateDefaultSettings();
                }

                Logger.LogTrivial("Settings loaded");
            }
            catch (Exception e) {
                Game.DisplayNotification("~r~San Andreas TrashMaster: Error Loading Settings");
                Logger.LogTrivial($"{e.Message}:  {e.StackTrace}");
                Game.UnloadActivePlugin();
            }
        }

        /// <summary>
        /// Deletes any existing Settings.xml and builds a Settings object with fixed key,
        /// controller, driving, autosave and stats colour values. It assigns that object to
        /// Settings and saves it under the same relative name that LoadSettings reads.
        /// </summary>
        public static void CreateDefaultSettings()
        {
            string path = "Plugins/SanAndreasTrashMaster/Settings/Settings.xml";

            if (File.Exists(path)) File.Delete(path);

            // Set the default values
            Settings = new Settings();
            Settings.Keyboard = new KeyboardControls() {
                InteractionKey = Keys.E,
                OpenTruckBackKey = Keys.T,
                ShowStatsKey = Keys.LControlKey,
                OpenCreatorKey = Keys.F8,
                UnStuckTruckKey = Keys.F10,
            };
            Settings.Controller = new ControllerControls() {
                InteractionButton = ControllerButtons.DPadRight,
                OpenTruckBackButton = ControllerButtons.DPadRight,
                ShowStatsButton = ControllerButtons.DPadDown,
            };
            Settings.DriverPedDrivingStyle = 2621475;
            Settings.AutoSaveWaitTime = 180;
            Settings.ShowCinematics = true;
            Settings.StatsTitleColor = new ColorValues(System.Drawing.Color.White);
            Settings.StatsTitleBackgroundColor = new ColorValues(185, 0, 119, 255);
            Settings.StatsTextColor = new ColorValues(System.Drawing.Color.White);
            Settings.StatsTextBackgroundColor = new ColorValues(185, System.Drawing.Color.Black);

            XMLParser.SaveToXML<Settings>(Settings, "Settings/Settings");
        }

        /// <summary>
        /// Rebuilds Bases from scratch: the four built-in bases first, then one Base per .xml file
        /// in the Bases folder. A missing folder leaves only the four defaults. If any file fails
        /// to parse, the error is shown and logged, and Bases keeps the entries added before the
        /// failure.
        /// </summary>
        public static void LoadBases()
        {
            try {
                Bases = new List<Base>();

                Bases.Add(Base.DefaultBase);
                Bases.Add(Base.DefaultBase2);
                Bases.Add(Base.DefaultBase3);
                Bases.Add(Base.DefaultBase4);

                if (Directory.Exists("Plugins/SanAndreasTrashMaster/Bases")) {
                    string[] files = Directory.GetFiles("Plugins/SanAndreasTrashMaster/Bases", "*.xml");
                    foreach (string path in files) {
                        Bases.Add(XMLParser.LoadFromXML<Base>("Bases/" + Path.GetFileNameWithoutExtension(path)));
                    }
                }

                Logger.LogTrivial($"{Bases.Count} bases loaded");
            }
            catch (Exception e) {
                Game.DisplayNotification("~r~San Andreas TrashMaster: Error Loading Bases");
                Logger.LogTrivial($"{e.Message}:  {e.StackTrace}");
            }
        }

        public static void CleanUpBases()
        {
            // The guard lets this run before LoadBases has ever created the list.
            if (Bases == null) return;

            foreach (Base b in Bases) {
                b.CleanUp();
            }
        }

        /// <summary>
        /// Sets the trucks and blips of the bases
        /// </summary>
        public static void CreateBases()
        {
            // This is called before the loop, which reads IsOwned on every base.
            Base.CheckOwnedBases();

            foreach (Base b in Bases) {
                // Only owned bases get a spawned truck with a garbage-truck blip. The saved
                // primary colour replaces the truck's own, its current secondary colour is kept,
                // and its top speed is multiplied by the saved speed upgrade cast to int.
                if (b.IsOwned) {
                    b.Truck = new TrashTruck(b.TruckSpawnPosition, b.TruckSpawnHeading);
                    b.Truck.Mods.InstallModKit();

                    b.TruckBlip = new Blip(b.Truck);
                    b.TruckBlip.Sprite = BlipSprite.GarbageTruck;

                    b.Truck.SetColors(SaveFunct.SaveInstance.TruckSettings.Color, b.Truck.GetColors().SecondaryColor);

                    b.Truck.TopSpeed *= (int)SaveFunct.SaveInstance.TruckSettings.SpeedUpgrade;
                }

                // Every base gets an entrance blip, owned or not; unowned ones are drawn dark grey
                // instead of white.
                b.BaseBlip = new Blip(b.EntranceMarkerPosition);
                b.BaseBlip.Sprite = BlipSprite.Garage;
                b.BaseBlip.Scale = 1.1f;
                b.BaseBlip.Color = b.IsOwned ? System.Drawing.Color.White : System.Drawing.Color.FromArgb(35, 35, 35);
            }
        }

        /// <summary>
        /// Sleeps and yields for several seconds, so it must run inside a GameFiber. The base name
        /// is added to OwnedBases and the price is deducted. The optional fly-up shot then plays,
        /// all bases are rebuilt behind a black screen, the player is moved to the base's menu spot
        /// and the save is written.
        /// </summary>
        public static void BuyBase(Base b)
        {
            // Save the base as owned
            SaveFunct.SaveInstance.OwnedBases.Add(b.Name);
            
            Game.FadeScreenOut(2000);
            NativeFunction.CallByName<uint>("DISPLAY_HUD", false);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", false);
            
            // Play some sounds
            RAGENativeUI.Common.PlaySound("COLLECTED", "HUD_AWARDS");
            RAGENativeUI.Common.PlaySound("PICK_UP", "HUD_FRONTEND_DEFAULT_SOUNDSET");

            GameFiber.Sleep(2000);

            Money -= b.Price;

            // The camera starts 9 units ahead of the player and 12.75 up, and its yaw is the
            // player's heading minus 180 so it faces back toward the player.
            Cam cam = Cam.Create(Game.LocalPlayer.Character.Position + Game.LocalPlayer.Character.ForwardVector * 9.0f + Vector3.WorldUp * 12.75f, new Vector3(Game.LocalPlayer.Character.Rotation.Pitch,
                Game.LocalPlayer.Character.Rotation.Roll,
                Game.LocalPlayer.Character.Heading - 180), 60f);
            Cam.RenderingCamera = cam;

            Game.FadeScreenIn(2000);
            int t = 0;
            if (Globals.Settings.ShowCinematics) {
                // Runs 600 frames, each moving the camera 0.25 up and 0.12 both north and east, so
                // it ends 150 units higher and 72 units north and east. The fade-out starts at
                // frame 390 and its 3.5 seconds overlap the last frames.
                while (t < 600) {
                    cam.PointAt(Game.LocalPlayer.Character);
                    cam.Position += Vector3.WorldUp * 0.25f + Vector3.WorldNorth * 0.12f + Vector3.WorldEast * 0.12f;

                    if (t == 390) Game.FadeScreenOut(3500);

                    t++;
                    GameFiber.Yield();
                }
            }

            // This fade and sleep also cover the case where cinematics are off, so the rebuild
            // below always happens on a black screen.
            Game.FadeScreenOut(3000);
            GameFiber.Sleep(3000);

            // The old trucks and blips are removed before CreateBases spawns new ones, which
            // avoids duplicates for bases that were already owned.
            Globals.CleanUpBases();
            Globals.CreateBases();

            cam.Destroy();
            new Camera(true).Delete();

            Game.LocalPlayer.Character.Position = b.SelectMenuPlayerPosition;
            Game.LocalPlayer.Character.Heading = b.SelectMenuPlayerHeading;
            // Writes the OwnedBases change that was made at the start of the method.
            SaveFunct.Save();

            NativeFunction.CallByName<uint>("DISPLAY_HUD", true);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", true);

            // The HUD is restored while the screen is still black, and the fade-in comes after the
            // pause.
            GameFiber.Sleep(2055);
            Game.FadeScreenIn(2000);
        }

        /// <summary>
        /// Without the Routes folder it shows a notice and returns, leaving Routes untouched. An
        /// empty folder triggers notices, a one-second wait and a request to unload the plugin.
        /// Each .xml file is parsed as a RouteBase and wrapped in a Route.
        /// </summary>
        public static void LoadRoutes()
        {
            if (!Directory.Exists("Plugins/SanAndreasTrashMaster/Routes")) {
                Game.DisplayNotification("~r~San Andreas TrashMaster:~n~Unable to locate the folder Plugins\\SanAndreasTrashMaster\\Routes. Can't load the routes");
                return;
            }

            try {
                if (!Directory.Exists("Plugins/SanAndreasTrashMaster/Routes")) Directory.CreateDirectory("Plugins/SanAndreasTrashMaster/Routes");

                Routes = new List<Route>();

                string[] files = Directory.GetFiles("Plugins/SanAndreasTrashMaster/Routes", "*.xml");

                if (files == null || files.Length == 0) {
                    Game.DisplayNotification("~g~San Andreas TrashMaster:~n~No routes loaded, download the plugin again");
                    Game.DisplayNotification("~g~Come back again when you have the routes files in the appropiate folder");
                    Game.DisplayNotification("~r~~h~Unloading San Andreas TrashMaster...");
                    Logger.LogTrivial("<WARNING> San Andreas TrashMaster unloaded due to no existing routes in folder");
                    GameFiber.Sleep(1000);
                    Game.UnloadActivePlugin();
                }

                foreach (string path in files) {
                    // The file name without its extension is passed to XMLParser as
                    // "Routes/<name>", matching the relative form used by the other loaders.
                    Routes.Add(new Route(XMLParser.LoadFromXML<RouteBase>("Routes/" + Path.GetFileNameWithoutExtension(path))));
                }

                Logger.LogTrivial($"{Routes.Count} routes loaded");
            }
            catch (Exception e) {
                Game.DisplayNotification("~r~San Andreas TrashMaster: Error Loading Routes");
                Logger.LogTrivial($"{e.Message}:  {e.StackTrace}");
            }
        }

        public static void LoadGarages()
        {
            try {
                Garages = new List<San_Andreas_TrashMaster.Garage.Garage>();

                Garages.Add(San_Andreas_TrashMaster.Garage.Garage.DefaultGarage);
                Garages.Add(San_Andreas_TrashMaster.Garage.Garage.DefaultGarage2);

                if (Directory.Exists("Plugins/SanAndreasTrashMaster/Garages")) {
                    string[] files = Directory.GetFiles("Plugins/SanAndreasTrashMaster/Garages", "*.xml");
                    foreach (string path in files) {
                        Garages.Add(XMLParser.LoadFromXML<San_Andreas_TrashMaster.Garage.Garage>("Garages/" + Path.GetFileNameWithoutExtension(path)));
                    }
                }
                Logger.LogTrivial($"{Garages.Count} garages loaded");
            }
            catch (Exception e) {
                Game.DisplayNotification("~r~San Andreas TrashMaster: Error Loading Garages");
                Logger.LogTrivial($"{e.Message}:  {e.StackTrace}");
            }
        }

        public static void CreateGarages()
        {
            foreach (San_Andreas_TrashMaster.Garage.Garage garage in Garages) {
                garage.Create();
            }
        }

        /// <summary>
        /// Garages is read without a null check, so LoadGarages must have run first; the same holds
        /// for CreateGarages.
        /// </summary>
        public static void CleanUpGarages()
        {
            foreach (San_Andreas_TrashMaster.Garage.Garage garage in Garages) {
                garage.CleanUp();
            }
        }

        #endregion Loaders

        /// <summary>
        /// Has the signature of a graphics frame handler. On each call it draws a translucent
        /// yellow cone at every base entrance and a 5 by 5 by 2 cylinder at every garage, then the
        /// stats panel when ShowStats is set.
        /// </summary>
        public static void GlobalFrameRender(object sender, GraphicsEventArgs e) {
            if (Globals.Bases.Count > 0) { // Draws the bases markers
                foreach (Base b in Globals.Bases) {
                    PluginCommon.DrawMarker(EMarkerType.UpsideDownCone, b.EntranceMarkerPosition, Vector3.Zero, Vector3.Zero, new Vector3(1.0f, 1.0f, 1.0f), Color.FromArgb(90, Color.Yellow), true);
                }
            }

            if (Globals.Garages.Count > 0) { // Draws the garages markers
                foreach (San_Andreas_TrashMaster.Garage.Garage g in Globals.Garages) {
                    // The cylinder is centred 1.345 below the garage's blip position.
                    PluginCommon.DrawMarker(EMarkerType.VerticalCylinder, g.BlipPosition - new Vector3(0.0f, 0.0f, 1.345f), Vector3.Zero, Vector3.Zero, new Vector3(5f, 5f, 2f), Color.FromArgb(90, Color.Yellow), true);
                }
            }

            // Stats must be assigned whenever ShowStats is true, or this call throws.
            if (Globals.ShowStats) { // Draws Stats
                Globals.Stats.Draw();
            }
        }
    }

    #endregion Global Static data stuff
}

/*
 * Serves as the plugin's entry point. Main resets global flags, loads saved data, settings,
 * routes, bases and garages, builds menus and hooks frame rendering. It then polls forever on its
 * fiber: near a base it offers going on duty, starting a route or buying the base, and it also
 * handles unsticking the truck, entering garages, toggling stats and opening the route creator.
 * Job actions run on fresh fibers so the polling loop keeps going. Console commands reach the same
 * duty and route actions through Base.DefaultBase. DeadCustomRespawn starts a fiber that brings a
 * dead player back at the nearest base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using San_Andreas_TrashMaster.Bases;
using San_Andreas_TrashMaster.Enums;
using San_Andreas_TrashMaster.Garage;
using San_Andreas_TrashMaster.Menus;
using San_Andreas_TrashMaster.Routes;
using San_Andreas_TrashMaster.Util;
using Rage;
using Rage.Attributes;
using Rage.ConsoleCommands.AutoCompleters;
using Rage.Native;

namespace San_Andreas_TrashMaster
{
    public static class EntryPoint
    {
        /// <summary>
        /// This native is called by hash with argument 2. When it returns false the prompts show
        /// the controller button, and otherwise they show the keyboard key.
        /// </summary>
        private const ulong GetLastInputMethodNative = 0xA571D46727E2B718;

        public static void Main()
        {
            PluginCommon.CheckRPHVersion(0.25f);

            // Resets state so a reload starts off duty with no route, creator or job selected.
            Globals.OnDuty = false;
            Globals.ShowStats = false;
            Globals.IsCreatorActive = false;
            Globals.IsRouteActive = false;
            Globals.JobSelected = EJobType.None;

            PluginCommon.SetRelationships();

            Globals.MoneyList = new List<object>();

            // Fills MoneyList with boxed uint values from 0 to 99998 on a separate fiber. Main
            // continues meanwhile, so the list may still be filling while loading goes on.
            GameFiber.StartNew(delegate
            {
                for (uint x = 0; x < 99999; x++)
                {
                    Globals.MoneyList.Add(x);
                }
            });

            // The save is loaded before settings and data. Bases and garages are loaded before
            // they are created, and Stats and menus are built only after all data is in place.
            SaveFunct.LoadSave();
            Globals.LoadSettings();
            Globals.LoadRoutes();
            GameFiber.Sleep(5);
            Globals.LoadBases();
            Globals.CreateBases();
            Globals.LoadGarages();
            Globals.CreateGarages();
            Globals.Stats = new Stats();
            MenuCommon.InitializeAllMenus();

            // Subscribes the global per-frame render handler once, before the polling loop begins.
            Game.FrameRender += Globals.GlobalFrameRender;
            Logger.LogTrivial("San Andreas TrashMaster Loaded!");
            Logger.LogTrivial("Current version: " + PluginCommon.CurrentVersion());

            while (true)
            {
                // While the creator is active, all duty, base and garage interactions are skipped
                // and only the creator key is checked.
                if (!Globals.IsCreatorActive)
                {
                    foreach (Base b in Globals.Bases)
                    {
                        // Every base uses a 2.75-unit radius. Off duty, this branch wins near any
                        // base but acts only on owned ones, so buying a base is only offered while
                        // on duty.
                        if (!Globals.OnDuty && Vector3.Distance(Game.LocalPlayer.Character.Position,
                                b.EntranceMarkerPosition) < 2.75f)
                        {
                            if (b.IsOwned)
                            {
                                if (!NativeFunction.CallByHash<bool>(GetLastInputMethodNative, 2))
                                {
                                    Game.DisplayHelp("Press ~b~" + Globals.Settings.Controller.InteractionButton +
                                                     "~s~ to go on duty", 100);
                                }

                                else
                                {
                                    Game.DisplayHelp("Press ~b~" + Globals.Settings.Keyboard.InteractionKey +
                                                     "~s~ to go on duty", 100);
                                }

                                if (Game.IsKeyDown(Globals.Settings.Keyboard.InteractionKey) ||
                                    Game.IsControllerButtonDown(Globals.Settings.Controller.InteractionButton))
                                {
                                    // Going on duty starts the respawn watcher, autosave and a
                                    // save update, then starts the job on its own fiber. The
                                    // 10-second sleep pauses this loop so one key press is not
                                    // read again.
                                    DeadCustomRespawn();
                                    Globals.OnDuty = true;
                                    SaveFunct.StartAutoSave();
                                    SaveFunct.UpdateSave();
                                    GameFiber.StartNew(delegate { Job.GoOnDuty(b); });
                                    GameFiber.Sleep(10000);
                                }
                            }
                        }

                        else if (!Globals.IsRouteActive && Globals.OnDuty &&
                                 Vector3.Distance(Game.LocalPlayer.Character.Position, b.EntranceMarkerPosition) < 2.75f)
                        {
                            if (b.IsOwned)
                            {
                                if (!NativeFunction.CallByHash<bool>(GetLastInputMethodNative, 2))
                                {
                                    Game.DisplayHelp("Press ~b~" + Globals.Settings.Controller.InteractionButton +
                                                     "~s~ to start a route", 100);
                                }

                                else
                                {
                                    Game.DisplayHelp("Press ~b~" + Globals.Settings.Keyboard.InteractionKey +
                                                     "~s~ to start a route", 100);
                                }

                                if (Game.IsKeyDown(Globals.Settings.Keyboard.InteractionKey) ||
                                    Game.IsControllerButtonDown(Globals.Settings.Controller.InteractionButton))
                                {
                                    // Starts the route on a separate fiber and then pauses this
                                    // loop for 10 seconds so the press does not repeat.
                                    GameFiber.StartNew(delegate { Job.Initialize(b); });
                                    GameFiber.Sleep(10000);
                                }
                            }
                            else if (!b.IsOwned)
                            {
                                if (!NativeFunction.CallByHash<bool>(GetLastInputMethodNative, 2))
                                {
                                    Game.DisplayHelp("Press ~b~" + Globals.Settings.Controller.InteractionButton +
                                                     "~s~ to buy this base.~n~Price: " + b.Price + "$", 100);
                                }

                                else
                                {
                                    Game.DisplayHelp("Press ~b~" + Globals.Settings.Keyboard.InteractionKey +
                                                     "~s~ to buy this base.~n~Price: " + b.Price + "$");
                                }

                                if (Game.IsKeyDown(Globals.Settings.Keyboard.InteractionKey) ||
                                    Game.IsControllerButtonDown(Globals.Settings.Controller.InteractionButton))
                                {
                                    // A price equal to the saved money is enough to buy the base.
                                    if (b.Price <= SaveFunct.SaveInstance.Money)
                                    {
                                        Globals.BuyBase(b);
                                    }
                                    else if (b.Price > SaveFunct.SaveInstance.Money)
                                    {
                                        Game.DisplaySubtitle("You don't have enough money", 2750);
                                    }
                                }
                            }
                        }

                        else if (Globals.IsRouteActive && Globals.OnDuty && Globals.TruckUsed.Exists() &&
                                 Game.IsKeyDown(Globals.Settings.Keyboard.UnStuckTruckKey))
                        {
                            // The unstick key must still be held after 750 ms. The truck then
                            // moves to the next street position, raised by Vector3.WorldUp, with
                            // the heading of the closest vehicle node.
                            GameFiber.Sleep(750);
                            if (Globals.TruckUsed.Exists() && Game.IsKeyDownRightNow(Globals.Settings.Keyboard.UnStuckTruckKey))
                            {
                                Game.DisplayNotification("~r~Teleporting truck to closest valid position...");
                                var position = World.GetNextPositionOnStreet(Globals.TruckUsed.Position);
                                var closestHeading = position.GetClosestVehicleNodeHeading();
                                Globals.TruckUsed.Position = position + Vector3.WorldUp;
                                Globals.TruckUsed.Heading = closestHeading;
                            }
                        }
                    }

                    foreach (Garage.Garage garage in Globals.Garages)
                    {
                        // A garage is offered only on foot, on duty, with no active route and
                        // within 6 units of its blip.
                        if (!Game.LocalPlayer.Character.IsInAnyVehicle(false) && !Globals.IsRouteActive &&
                            Globals.OnDuty &&
                            Vector3.Distance(Game.LocalPlayer.Character.Position, garage.BlipPosition) < 6f)
                        {
                            if (!NativeFunction.CallByHash<bool>(GetLastInputMethodNative, 2))
                            {
                                Game.DisplayHelp("Press ~b~" + Globals.Settings.Controller.InteractionButton +
                                                 "~s~ to enter Los Santos Customs", 100);
                            }

                            else
                            {
                                Game.DisplayHelp("Press ~b~" + Globals.Settings.Keyboard.InteractionKey +
                                                 "~s~ to enter Los Santos Customs");
                            }

                            if (Game.IsKeyDown(Globals.Settings.Keyboard.InteractionKey) ||
                                Game.IsControllerButtonDown(Globals.Settings.Controller.InteractionButton))
                            {
                                Garage.Garage.EnterGarage(garage);
                            }
                        }
                    }

                    if (Globals.OnDuty)
                    {
                        if (Game.IsKeyDown(Globals.Settings.Keyboard.ShowStatsKey) ||
                            Game.IsControllerButtonDown(Globals.Settings.Controller.ShowStatsButton))
                        {
                            // Each press of the stats key flips the stats display while on duty.
                            Globals.ShowStats = !Globals.ShowStats;
                        }
                    }
                }

                else if (Globals.IsCreatorActive)
                {
                    if (Game.IsKeyDown(Globals.Settings.Keyboard.OpenCreatorKey))
                    {
                        Game.DisplayHelp("~b~Creator opened", 2000);
                        // Each press builds a new CreatorRouteMenu and shows it.
                        new CreatorRouteMenu().RouteMenu.Visible = true;
                    }
                }

                GameFiber.Yield();
            }
        }

        /// <summary>
        /// Starts an endless fiber that checks every 150 ms whether the player is alive. If the
        /// character handle is invalid it waits until it becomes valid. After a death it turns off
        /// automatic respawn and death fade, waits until the body moves slower than 0.1, waits one
        /// more second and fades out. It then resurrects the player, moves them to the nearest base
        /// entrance, calls HandleRespawn and fades back in. Each call starts another such fiber.
        /// </summary>
        public static void DeadCustomRespawn()
        {
            GameFiber.StartNew(delegate
            {
                while (true)
                {
                    while (Game.LocalPlayer.Character && Game.LocalPlayer.Character.IsAlive)
                    {
                        GameFiber.Sleep(150);
                    }
                    if (!Game.LocalPlayer.Character)
                        while (!Game.LocalPlayer.Character)
                        {
                            GameFiber.Yield();
                        }
                    else
                    {
                        Game.DisableAutomaticRespawn = true;
                        Game.FadeScreenOutOnDeath = false;

                        while (Game.LocalPlayer.Character.Speed > 0.1f)
                        {
                            GameFiber.Sleep(10);
                        }

                        GameFiber.Sleep(1000);

                        Game.FadeScreenOut(300, true);

                        GameFiber.Sleep(10);

                        Game.LocalPlayer.Character.Resurrect();

                        GameFiber.Sleep(10);

                        // Sorts bases by distance to where the player died and takes the nearest
                        // one.
                        var closestBase = Globals.Bases.OrderBy(b => Vector3
                            .Distance(Game.LocalPlayer.Character.Position, b.EntranceMarkerPosition)).FirstOrDefault();

                        Game.LocalPlayer.Character.Position = closestBase.EntranceMarkerPosition;

                        GameFiber.Sleep(10);

                        Game.HandleRespawn();

                        Game.FadeScreenIn(300, true);
                    }
                }
                // ReSharper disable once FunctionNeverReturns
            });
        }

        /// <summary>
        /// Console toggle for route creator mode, which the main loop checks on its next pass.
        /// </summary>
        [ConsoleCommand]
        public static void TrashMasterEnableCreator(
            [ConsoleCommandParameter(AutoCompleterType = typeof(ConsoleCommandAutoCompleterBoolean))]
            bool enable)
        {
            Globals.IsCreatorActive = enable;
        }

        [ConsoleCommand]
        public static void TrashMasterGoOnDuty()
        {
            // Does nothing when already on duty. Otherwise it repeats the key-driven duty steps
            // using Base.DefaultBase.
            if (Globals.OnDuty)
                return;
            DeadCustomRespawn();
            Globals.OnDuty = true;
            SaveFunct.StartAutoSave();
            SaveFunct.UpdateSave();
            GameFiber.StartNew(delegate { Job.GoOnDuty(Bases.Base.DefaultBase); });
        }

        [ConsoleCommand]
        public static void TrashMasterStartRoute()
        {
            // Starts a route at Base.DefaultBase, but only while on duty.
            if (!Globals.OnDuty)
                return;
            GameFiber.StartNew(delegate { Job.Initialize(Bases.Base.DefaultBase); });
        }
    }
}

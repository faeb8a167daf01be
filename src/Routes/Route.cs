/*
 * Runs one garbage job along a list of stops and pays the player at the end. Start blocks on its
 * fiber: for each Stop it spawns bags, waits for the player to arrive, and has helper peds carry
 * the bags to the truck. It then sends the player back to the base, adds time pay and truck or bag
 * pay into Globals.Money, and shows a RouteEndedMessage. Continuing from that message calls
 * EndRoute, which saves, deletes the job's peds and truck, and rebuilds routes and bases. Much of
 * the shared state lives in Globals: the truck, helpers, driver, the shared drop flag and the
 * money.
 */
using Rage;
using Rage.Native;
using San_Andreas_TrashMaster.Bases;
using San_Andreas_TrashMaster.Enums;
using San_Andreas_TrashMaster.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using San_Andreas_TrashMaster.Entities.Objects;
using San_Andreas_TrashMaster.Entities.Vehicles;

namespace San_Andreas_TrashMaster.Routes
{
    public class Route
    {
        /// <summary>
        /// Door index passed to the open and shut natives in the Picker branch.
        /// </summary>
        public const int TruckBackDoorIndex = 5;

        public List<Stop> Stops;
        public int MoneyPerHour;
        public int MoneyPerTrashBag;
        public int MoneyForTruckFullHealth;
        public string Name;

        /// <summary>
        /// True from Start until the truck is back at the base.
        /// </summary>
        public bool IsActive;
        /// <summary>
        /// Set true on arrival at a stop; only the branch for a job other than Driver or Picker
        /// sets it back to false.
        /// </summary>
        public bool IsAtStop;
        /// <summary>
        /// Runs from Start until the truck is back at the base; its elapsed hours set the time pay.
        /// </summary>
        public Stopwatch Timer;

        /// <summary>
        /// Built at the end of Start and hidden again by EndRoute.
        /// </summary>
        private RouteEndedMessage _endMessage;

        /// <summary>
        /// Each StopBase becomes a Stop in the same order. A Stop keeps the StopBase's spawn list
        /// itself rather than a copy, and no game entity exists until Start.
        /// </summary>
        public Route(RouteBase routeBase)
        {
            Stops = new List<Stop>();
            Timer = new Stopwatch();

            foreach (StopBase stopBase in routeBase.Stops)
            {
                Stop stop = new Stop(stopBase);
                Stops.Add(stop);
            }

            MoneyPerHour = routeBase.MoneyPerHour;
            MoneyPerTrashBag = routeBase.MoneyPerTrashBag;
            MoneyForTruckFullHealth = routeBase.MoneyForTruckFullHealth;
            Name = routeBase.Name;
            IsActive = false;
            IsAtStop = false;
        }

        /// <summary>
        /// Must run on a GameFiber, and Globals.TruckUsed plus the helpers for the job must already
        /// exist: Companion and Companion2 for Driver, Companion and Driver for Picker. Stops are
        /// handled strictly in order, and an empty Stops list makes Last throw before any stop
        /// runs.
        /// </summary>
        public void Start(EJobType job, Bases.Base b)
        {
            Timer.Start();
            IsActive = true;

            // Hands this route to CustomControls; StopControls is called near the end, after pay
            // is worked out.
            CustomControls.Controls(this);

            // Kept to choose the last stop's subtitle, which points back to the base.
            Stop lastStop = Stops.Last();

            foreach (Stop stop in Stops)
            {
                stop.Create();

                if (job == EJobType.Picker)
                {
                    // The AI driver only sets off once the player is in the truck and 450 ms have
                    // passed.
                    while (!Game.LocalPlayer.Character.IsInVehicle(Globals.TruckUsed, false))
                        GameFiber.Yield();

                    GameFiber.Sleep(450);

                    // Sends Globals.Driver and the truck to this stop's blip, using the driving
                    // style from Settings.
                    NativeFunction.CallByName<uint>("TASK_VEHICLE_DRIVE_TO_COORD_LONGRANGE", Globals.Driver, Globals.TruckUsed, stop.BlipPosition.X, stop.BlipPosition.Y, stop.BlipPosition.Z, 15.85f, Globals.Settings.DriverPedDrivingStyle, 6.0f);
                }

                // Starts two marker fibers, one per bag list. Foreach gives each iteration its own
                // stop variable, so each lambda sees this stop. Each fiber ends when none of its
                // bags exist.
                GameFiber.StartNew(() =>
                {
                    DrawMarkerOnBags(stop.TrashBags1);
                });

                GameFiber.StartNew(() =>
                {
                    DrawMarkerOnBags(stop.TrashBags2);
                });

                // Polls every frame. The stop counts as reached when the player, not the truck, is
                // within 18 units of the blip and the truck has slowed to 0.825 or less.
                while (true)
                {
                    if (Vector3.Distance(Game.LocalPlayer.Character.Position, stop.BlipPosition) < 18f && Globals.TruckUsed.Speed <= 0.825f)
                    {
                        IsAtStop = true;
                        // Slows traffic just behind the truck while the stop lasts; each job branch
                        // removes the zone before it breaks out of the loop.
                        uint speedZ = World.AddSpeedZone(Globals.TruckUsed.Position + Globals.TruckUsed.ForwardVector * -8.5f, 7f, 7.5f);

                        // The stop blip goes as soon as the stop is reached; the bag blips stay
                        // until stop.CleanUp.
                        if (stop.Blip.Exists())
                            stop.Blip.Delete();

                        if (job == EJobType.Driver)
                        {
                            Game.DisplaySubtitle("Open the back of the truck and wait for the trash collectors to pick up the ~g~trash", 2500);

                            // Helpers start only after CustomControls reports the back of the
                            // truck open.
                            while (!CustomControls.IsTruckBackOpen)
                            {
                                GameFiber.Yield();
                            }

                            // Each helper gets its own list and fiber and handles its bags one
                            // after another; the two only take turns at the throw through the
                            // shared drop flag. A bag that is gone or already carried is skipped,
                            // and when its list is done the helper boards seat 1 or 2.
                            GameFiber.StartNew(() =>
                            {
                                foreach (Rage.Object trashBag in stop.TrashBags1)
                                {
                                    if (trashBag.Exists() && !trashBag.IsAttached())
                                    {
                                        Globals.Companion.PickTrash(trashBag);
                                        Globals.Companion.DropTrash(trashBag, Globals.TruckUsed);
                                    }
                                }

                                Globals.Companion.Tasks.EnterVehicle(Globals.TruckUsed, 1);
                            });

                            GameFiber.StartNew(() =>
                            {
                                foreach (Rage.Object trashBag in stop.TrashBags2)
                                {
                                    if (trashBag.Exists() && !trashBag.IsAttached())
                                    {
                                        Globals.Companion2.PickTrash(trashBag);
                                        Globals.Companion2.DropTrash(trashBag, Globals.TruckUsed);
                                    }
                                }

                                Globals.Companion2.Tasks.EnterVehicle(Globals.TruckUsed, 2);
                            });

                            // Waits until every bag in both lists is gone, which normally means
                            // DropTrash has deleted it.
                            while (stop.TrashBags1.Any(x => x.Exists()) || stop.TrashBags2.Any(x => x.Exists()))
                            {
                                Game.DisplaySubtitle("Wait for the trash collectors to pick up the ~g~trash", 10);
                                GameFiber.Yield();
                            }

                            Globals.Companion.Tasks.EnterVehicle(Globals.TruckUsed, 1);
                            Globals.Companion2.Tasks.EnterVehicle(Globals.TruckUsed, 2);

                            // Dismisses any leftover bag and deletes the bag blips and the stop
                            // blip.
                            stop.CleanUp();

                            if (stop != lastStop)
                                Game.DisplaySubtitle("Close the back of the truck and go to the ~y~next stop", 2500);
                            else
                                Game.DisplaySubtitle("Close the back of the truck and go back to the ~y~base", 2500);

                            World.RemoveSpeedZone(speedZ);
                            break;
                        }
                        else if (job == EJobType.Picker)
                        {
                            // In the Picker job, the truck opens its back door and flashes both
                            // indicators without waiting for the player.
                            NativeFunction.CallByName<uint>("SET_VEHICLE_DOOR_OPEN", Globals.TruckUsed, TruckBackDoorIndex, false, false);
                            Globals.TruckUsed.IndicatorLightsStatus = VehicleIndicatorLightsStatus.Both;
                            Game.DisplaySubtitle("Pick up the ~g~trash~s~ and drop it in the truck", 2500);

                            // Only Companion works here: it clears TrashBags1, then TrashBags2,
                            // skipping bags already gone or attached, then boards seat 1.
                            GameFiber.StartNew(() =>
                            {
                                foreach (Rage.Object trashBag in stop.TrashBags1)
                                {
                                    if (trashBag.Exists() && !trashBag.IsAttached())
                                    {
                                        Globals.Companion.PickTrash(trashBag);
                                        Globals.Companion.DropTrash(trashBag, Globals.TruckUsed);
                                    }
                                }

                                foreach (Rage.Object trashBag in stop.TrashBags2)
                                {
                                    if (trashBag.Exists() && !trashBag.IsAttached())
                                    {
                                        Globals.Companion.PickTrash(trashBag);
                                        Globals.Companion.DropTrash(trashBag, Globals.TruckUsed);
                                    }
                                }

                                Globals.Companion.Tasks.EnterVehicle(Globals.TruckUsed, 1);
                            });

                            // Refreshes the 2500 ms subtitle every frame until no bag in either
                            // list exists.
                            while (stop.TrashBags1.Any(x => x.Exists()) || stop.TrashBags2.Any(x => x.Exists()))
                            {
                                Game.DisplaySubtitle("Pick up the ~g~trash", 2500);
                                GameFiber.Yield();
                            }

                            Globals.Companion.Tasks.EnterVehicle(Globals.TruckUsed, 1);

                            stop.CleanUp();

                            if (stop != lastStop)
                                Game.DisplaySubtitle("Get in the truck", 2500);
                            else
                                Game.DisplaySubtitle("Get in the truck and go back to the ~y~base", 2500);

                            // Door and indicators are restored before moving on, undoing the setup
                            // at the start of this branch.
                            NativeFunction.CallByName<uint>("SET_VEHICLE_DOOR_SHUT", Globals.TruckUsed, TruckBackDoorIndex, false);
                            Globals.TruckUsed.IndicatorLightsStatus = VehicleIndicatorLightsStatus.Off;
                            World.RemoveSpeedZone(speedZ);
                            break;
                        }

                        // Reached only for a job other than Driver or Picker, since both branches
                        // break out above; the loop then keeps polling this stop.
                        World.RemoveSpeedZone(speedZ);
                        IsAtStop = false;
                    }

                    GameFiber.Yield();
                }
            }

            float totalTrashValue = 0;

            // Sets a route back to the base's truck spawn point, where the job ends.
            Rage.Blip endPoint = new Blip(b.TruckSpawnPosition);
            endPoint.Color = Color.Yellow;
            endPoint.EnableRoute(Color.Yellow);

            if (job == EJobType.Picker)
            {
                while (!Game.LocalPlayer.Character.IsInVehicle(Globals.TruckUsed, false))
                    GameFiber.Yield();

                GameFiber.Sleep(450);

                NativeFunction.CallByName<uint>("TASK_VEHICLE_DRIVE_TO_COORD_LONGRANGE", Globals.Driver, Globals.TruckUsed, b.TruckSpawnPosition.X, b.TruckSpawnPosition.Y, b.TruckSpawnPosition.Z, 15.85f, Globals.Settings.DriverPedDrivingStyle, 6.0f);
            }

            while (true)
            {
                // Same arrival test as at a stop, but against the base and with a 0.875 speed
                // limit.
                if (Vector3.Distance(Game.LocalPlayer.Character.Position, b.TruckSpawnPosition) < 18f && Globals.TruckUsed.Speed <= 0.875f)
                {
                    break;
                }

                GameFiber.Yield();
            }

            // Stops whatever the AI driver is doing once the base is reached.
            if (Globals.Driver.Exists())
                Globals.Driver.Tasks.Clear();

            if (endPoint.Exists())
                endPoint.Delete();

            Timer.Stop();
            IsActive = false;
            // The value comes from elapsed hours times MoneyPerHour: 10 minutes at 12 gives 2.
            float trashValue = (float)Math.Round((Timer.Elapsed.TotalHours * MoneyPerHour), 2);

            _endMessage = new RouteEndedMessage(Name);
            _endMessage.AddItem("Job", job.ToString(), RouteEndedMessage.TickboxState.None);
            _endMessage.AddItem("Time spent/Money recieved", (float)Math.Round(Timer.Elapsed.TotalMinutes, 2) + "min / " + trashValue + "$", RouteEndedMessage.TickboxState.None);

            float truckValue = 0f;
            if (job == EJobType.Driver)
            {
                // Health divided by 10 is read as a percentage and scales MoneyForTruckFullHealth.
                // For example, health 850 with 200 gives 85 times 2, so 170.
                truckValue = (float)Math.Round(((Globals.TruckUsed.Health / 10f) * (MoneyForTruckFullHealth / 100f)), 2);
            }
            else if (job == EJobType.Picker)
            {
                // Picker pay for this line is whatever CustomControls has summed for bags.
                truckValue = CustomControls.MoneyGainedByBags;
            }

            if (job == EJobType.Driver)
            {
                _endMessage.AddItem("Truck health/Money recieved", ((Globals.TruckUsed.Health / 10f).ToString()) + "% / " + truckValue + "$", RouteEndedMessage.TickboxState.None);
            }
            else if (job == EJobType.Picker)
            {
                _endMessage.AddItem("Trash bags/Money recieved", CustomControls.PickedBags + " bags" + " / " + truckValue + "$", RouteEndedMessage.TickboxState.None);
            }

            // The total is truck or bag pay plus time pay: 170 plus 2 gives 172.
            totalTrashValue += truckValue;

            totalTrashValue += trashValue;
            Globals.Money += totalTrashValue;
            // Rounded through decimal to two places after adding, so Globals.Money stays in cents.
            Globals.Money = (float)Math.Round((decimal)Globals.Money, 2);

            if(job == EJobType.Driver)
            {
                Globals.TimesAsDriver += 1;
            }
            else if (job == EJobType.Picker)
            {
                Globals.TimesAsPicker += 1;
            }

            CustomControls.StopControls();

            _endMessage.AddItem("Total money gained", (trashValue + "$") + " + " + truckValue + "$" + " = " + totalTrashValue + "$", RouteEndedMessage.TickboxState.None);
            _endMessage.Visible = true;
            // Continue runs EndRoute, which tears down the job; Start stays in its draw loop until
            // then.
            _endMessage.OnContinueHit += new EmptyArgs(() =>
            {
                EndRoute(b);
            });
            // The route counts as inactive as soon as the summary shows, before the player presses
            // continue.
            Globals.IsRouteActive = false;

            // The summary has to be drawn every frame; the loop ends when EndRoute sets Visible to
            // false.
            while (_endMessage.Visible)
            {
                _endMessage.Draw();
                GameFiber.Yield();
            }
        }

        /// <summary>
        /// Saves first, then hides the summary and fades out for 2.5 s so the teardown happens on a
        /// black screen. Deletes the route's stops, both helpers, the driver, the truck and the
        /// base's truck blip, moves the player back to the menu spot and resets the job flags.
        /// Routes and bases are then cleared and rebuilt, with 100 ms pauses between steps, before
        /// the screen fades back in.
        /// </summary>
        public void EndRoute(Bases.Base b)
        {
            SaveFunct.Save();
            _endMessage.Visible = false;
            Game.FadeScreenOut(2500);
            GameFiber.Sleep(2500);
            CleanUp();
            if (Globals.Companion.Exists()) Globals.Companion.Delete();
            if (Globals.Companion2.Exists()) Globals.Companion2.Delete();
            if (Globals.Driver.Exists()) Globals.Driver.Delete();
            if (Globals.TruckUsed.Exists()) Globals.TruckUsed.Delete();
            if (b.TruckBlip.Exists()) b.TruckBlip.Delete();
            Game.LocalPlayer.Character.Position = b.SelectMenuPlayerPosition;
            Game.LocalPlayer.Character.Heading = b.SelectMenuPlayerHeading;
            Globals.IsRouteActive = false;
            Globals.JobSelected = EJobType.None;

            Globals.Routes.Clear();
            Globals.LoadRoutes();

            Globals.CleanUpBases();
            GameFiber.Sleep(100);
            Globals.LoadBases();
            GameFiber.Sleep(100);
            Globals.CreateBases();

            Game.FadeScreenIn(2500);
            GameFiber.Sleep(2500);
        }

        /// <summary>
        /// Tears down each stop's bags and blips.
        /// </summary>
        public void CleanUp()
        {
            foreach (Stop stop in Stops)
            {
                stop.CleanUp();
            }
        }
        /// <summary>
        /// Draws a translucent green chevron 0.425 units above each loose bag every frame; carried
        /// bags get none. Returns as soon as no bag in the list exists, and at once for an empty
        /// list.
        /// </summary>
        public static void DrawMarkerOnBags(List<Rage.Object> trashBags)
        {
            while (trashBags.Any(x => x.Exists()))
            {
                foreach (Rage.Object trashBag in trashBags)
                {
                    if (trashBag.Exists() && !trashBag.IsAttached())
                        PluginCommon.DrawMarker(EMarkerType.ChevronUpx3, trashBag.Position + Vector3.WorldUp * 0.425f, Vector3.Zero, new Vector3(180f, 0f, 0f), new Vector3(0.3425f, 0.3425f, 0.25f), Color.FromArgb(90, Color.Green));
                }

                GameFiber.Yield();
            }
        }
        /// <summary>
        /// Matches without regard to case by lowering both names. With no match it returns the
        /// first loaded route, or null when Globals.Routes is empty.
        /// </summary>
        public static Route GetRouteFromNameProperty(string name)
        {
            foreach (Route route in Globals.Routes)
            {
                if (route.Name.ToLower() == name.ToLower())
                    return route;
            }

            return Globals.Routes.FirstOrDefault();
        }

        /// <summary>
        /// Writes a starter route with two stops, of three and four bag spots, as XML under
        /// fileName.
        /// </summary>
        public static void CreateDefaultFile(string fileName = "Routes/Default")
        {
            // Code that generates a file with the name: fileName
            RouteBase config = new RouteBase
            {
                MoneyForTruckFullHealth = 200,
                MoneyPerHour = 12,
                MoneyPerTrashBag = 4,
                Name = "Default route",
                Stops = new List<StopBase>()
                {
                    new StopBase
                    {
                        BlipPosition = new Vector3(-320f, -1607f, 21f),
                        TrashBagsSpawnPosition = new List<Vector3>
                        {
                            new Vector3(-319f, -1610f, 21f),
                            new Vector3(-317f, -1609f, 21f),
                            new Vector3(-317f, -1607f, 21f)
                        }
                    },
                    new StopBase
                    {
                        BlipPosition = new Vector3(-267f, -1402f, 31f),
                        TrashBagsSpawnPosition = new List<Vector3>
                        {
                            new Vector3(-262f, -1401f, 31f),
                            new Vector3(-261f, -1405f, 31f),
                            new Vector3(-263f, -1406f, 31f),
                            new Vector3(-264f, -1403f, 31f)
                        }
                    }
                }
            };
            XMLParser.SaveToXML(config, fileName);
        }

        /// <summary>
        /// Built when the class is first used. Making a Route only wraps StopBase data in Stop
        /// objects, so no game entity is spawned here.
        /// </summary>
        private static Route _defaultRoute = new Route(new RouteBase
        {
            MoneyForTruckFullHealth = 200,
            MoneyPerHour = 12,
            MoneyPerTrashBag = 12,
            Name = "Default Route",
            Stops = new List<StopBase>()
            {
                new StopBase
                {
                     BlipPosition = new Vector3(-320f, -1607f, 21f),
                        TrashBagsSpawnPosition = new List<Vector3>
                        {
                            new Vector3(-319f, -1610f, 21f),
                            new Vector3(-317f, -1609f, 21f),
                            new Vector3(-317f, -1607f, 21f)
                        }
                },
                new StopBase
                {
                    BlipPosition = new Vector3(-267f, -1402f, 31f),
                    TrashBagsSpawnPosition = new List<Vector3>
                    {
                        new Vector3(-262f, -1401f, 31f),
                        new Vector3(-261f, -1405f, 31f),
                        new Vector3(-263f, -1406f, 31f),
                        new Vector3(-264f, -1403f, 31f)
                    }
                }
            },
        });

        /// <summary>
        /// Always returns the same instance, so its Timer and flags carry over between uses.
        /// </summary>
        public static Route DefaultRoute
        {
            get
            {
                return _defaultRoute;
            }
        }
    }

    /// <summary>
    /// Plain data shape that CreateDefaultFile saves to XML and that Route's constructor copies
    /// from.
    /// </summary>
    public class RouteBase
    {
        public List<StopBase> Stops;
        public int MoneyPerHour;
        public int MoneyPerTrashBag;
        public int MoneyForTruckFullHealth;
        public string Name;
    }
}

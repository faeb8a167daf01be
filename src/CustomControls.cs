/*
 * Runs the per-route input loop on its own game fiber. On foot the player can board the truck,
 * pick up a nearby trash bag and throw it into the back of the truck for route money, and a driver
 * can toggle the truck's rear door. Progress lives in public static fields so other code can read
 * it. Controls resets those fields and starts the loop, and StopControls lowers the flag that ends
 * it.
 */
using Rage;
using Rage.Native;
using System.Linq;
using System.Windows.Forms;
using San_Andreas_TrashMaster.Entities.Objects;
using San_Andreas_TrashMaster.Entities.Peds;
using San_Andreas_TrashMaster.Util;

namespace San_Andreas_TrashMaster
{
    public static class CustomControls
    {
        /// <summary>
        /// The bag being carried: set when a pickup finds one, then detached and deleted when it is
        /// thrown.
        /// </summary>
        private static Object _trashBag;
        /// <summary>
        /// True from a successful pickup until the throw finishes. It blocks boarding the truck and
        /// a second pickup, and it enables the drop branch.
        /// </summary>
        public static bool HasPickedTrash = false;
        public static int PickedBags = 0;
        /// <summary>
        /// Grows by route.MoneyPerTrashBag for each throw and is zeroed whenever Controls starts a
        /// new loop.
        /// </summary>
        public static float MoneyGainedByBags = 0;
        public static bool IsTruckBackOpen = false;
        /// <summary>
        /// Loop condition for the fiber. StopControls clears it, and the loop ends after finishing
        /// its current pass.
        /// </summary>
        private static bool _activeControl = true;

        public static void Controls(Routes.Route route)
        {
            // The loop runs on a new fiber so Controls returns at once. The counters are reset
            // inside the fiber, so a second call also resets values left by an earlier run.
            GameFiber.StartNew(delegate
            {
                _activeControl = true;
                HasPickedTrash = false;
                PickedBags = 0;
                MoneyGainedByBags = 0;
                IsTruckBackOpen = false;
                while (_activeControl)
                {
                    // Enter is disabled every frame, so presses are checked as both enabled and
                    // disabled controls on indices 0 to 2. Boarding only happens on foot, within
                    // 8.5 units of the truck and with empty hands.
                    PluginCommon.DisEnableGameControl(false, GameControl.Enter);
                    if ((Game.IsControlPressed(0, GameControl.Enter) || Game.IsControlPressed(1, GameControl.Enter) ||
                         Game.IsControlPressed(2, GameControl.Enter) || RAGENativeUI.Common.IsDisabledControlPressed(0, GameControl.Enter)
                         || RAGENativeUI.Common.IsDisabledControlPressed(1, GameControl.Enter) || RAGENativeUI.Common.IsDisabledControlPressed(2, GameControl.Enter))
                        && !Game.LocalPlayer.Character.IsInAnyVehicle(false) &&
                        Vector3.Distance(Game.LocalPlayer.Character.Position, Globals.TruckUsed.Position) < 8.5f &&
                        !HasPickedTrash)
                    {
                        Game.LocalPlayer.Character.Tasks.Clear();
                        // Pickers board the right rear seat and drivers the driver seat. With any
                        // other job the existing tasks are cleared and nothing else happens.
                        if (Globals.JobSelected == Enums.EJobType.Picker)
                            Game.LocalPlayer.Character.Tasks.EnterVehicle(Globals.TruckUsed,
                                (int) VehicleSeat.RightRear);
                        else if (Globals.JobSelected == Enums.EJobType.Driver)
                            Game.LocalPlayer.Character.Tasks.EnterVehicle(Globals.TruckUsed,
                                (int) VehicleSeat.Driver);
                    }

                    if (Game.IsKeyDown(Globals.Settings.Keyboard.InteractionKey) ||
                        Game.IsControllerButtonDown(Globals.Settings.Controller.InteractionButton))
                    {
                        if (!HasPickedTrash && !Game.LocalPlayer.Character.IsInAnyVehicle(false))
                        {
                            // Takes the first world object within 1.31125 units of the player
                            // whose model TrashBag.IsTrashBag accepts. FirstOrDefault yields null
                            // when none is close, and then the press does nothing.
                            _trashBag = World.GetAllObjects()
                                .Where(x => TrashBag.IsTrashBag(x.Model) &&
                                            Vector3.Distance(x.Position, Game.LocalPlayer.Character.Position) < 1.31125f)
                                .FirstOrDefault();

                            if (_trashBag != null)
                            {
                                // Attack and aim stay disabled while a bag is carried and are
                                // re-enabled when it is thrown.
                                PluginCommon.DisEnableGameControl(false, GameControl.Attack, GameControl.Attack2,
                                    GameControl.Aim);
                                HasPickedTrash = true;
                                Game.LocalPlayer.Character.Tasks.PlayAnimation(Globals.GarbageAnimationDictionary,
                                    Globals.PickUpGarbageAnimationName, 1.0f, GarbageMan.SingleUpperBodyAnimationFlags);
                                // The 450 ms wait lets the pickup animation reach the bag before
                                // it is attached to the right hand. The Exists check covers a bag
                                // that vanished during the wait.
                                GameFiber.Sleep(450);

                                if (_trashBag.Exists())
                                    _trashBag.AttachToEntity(Game.LocalPlayer.Character,
                                        Game.LocalPlayer.Character.GetBoneIndex(PedBoneId.RightPhHand),
                                        TrashBag.BagAttachOffset(_trashBag.Model),
                                        TrashBag.BagAttachRotation(_trashBag.Model));

                                // A looping, upper-body, secondary idle animation holds the
                                // carrying pose while the player walks.
                                Game.LocalPlayer.Character.Tasks.PlayAnimation(Globals.GarbageAnimationDictionary,
                                    Globals.IdleGarbageAnimationName, 1.0f,
                                    AnimationFlags.Loop | AnimationFlags.UpperBodyOnly | AnimationFlags.SecondaryTask);
                                // Counts pickups, so a bag picked up but never thrown is still
                                // counted.
                                PickedBags++;
                            }
                        }
                    }


                    if (Game.IsKeyDown(Globals.Settings.Keyboard.InteractionKey) ||
                        Game.IsControllerButtonDown(Globals.Settings.Controller.InteractionButton))
                    {
                        if (HasPickedTrash)
                        {
                            // The drop point is 6.525 units along the truck's local negative Y
                            // axis from its origin, and the player must be within 1.8425 units of
                            // it.
                            if (Vector3.Distance(Game.LocalPlayer.Character.Position,
                                    Globals.TruckUsed.GetOffsetPosition(new Vector3(0, -6.525f, 0))) < 1.8425f)
                            {
                                Globals.IsSomeoneDroppingTrash = true;
                                PluginCommon.DisEnableGameControl(true, GameControl.Attack, GameControl.Attack2,
                                    GameControl.Aim);
                                // A side fiber clears the looping carry pose 100 ms after the
                                // throw starts. Meanwhile this fiber blocks in WaitForCompletion
                                // until the throw animation ends.
                                GameFiber.StartNew(delegate
                                {
                                    GameFiber.Sleep(100);
                                    Game.LocalPlayer.Character.Tasks.ClearSecondary();
                                });
                                Game.LocalPlayer.Character.Tasks.PlayAnimation(Globals.GarbageAnimationDictionary,
                                    Globals.ThrowGarbageAnimationName, 1.0f, GarbageMan.SingleUpperBodyAnimationFlags)
                                    .WaitForCompletion();

                                if (_trashBag.Exists())
                                {
                                    _trashBag.Detach();
                                    _trashBag.Delete();
                                }

                                // The route pays for every finished throw, even when the bag
                                // entity no longer existed to be deleted.
                                MoneyGainedByBags += route.MoneyPerTrashBag;
                                HasPickedTrash = false;
                                Globals.IsSomeoneDroppingTrash = false;
                            }
                        }
                    }

                    if (Game.IsKeyDown(Globals.Settings.Keyboard.OpenTruckBackKey) ||
                        Game.IsControllerButtonDown(Globals.Settings.Controller.OpenTruckBackButton))
                    {
                        // Only a Driver sitting in the job truck can toggle the rear door.
                        if (Globals.JobSelected == Enums.EJobType.Driver)
                        {
                            if (Game.LocalPlayer.Character.IsInVehicle(Globals.TruckUsed, false))
                            {
                                // The toggle runs on a new fiber each time the key goes down, and
                                // IsTruckBackOpen picks open or shut, and hazard lights mirror
                                // the state.
                                GameFiber.StartNew(delegate
                                {
                                    if (!IsTruckBackOpen)
                                    {
                                        // The door index comes from Route.TruckBackDoorIndex.
                                        // Hazard lights turn on together with the open state.
                                        NativeFunction.CallByName<uint>("SET_VEHICLE_DOOR_OPEN", Globals.TruckUsed, Routes.Route.TruckBackDoorIndex,
                                            false,
                                            false);
                                        Globals.TruckUsed.IndicatorLightsStatus =
                                            VehicleIndicatorLightsStatus.Both;
                                        IsTruckBackOpen = true;
                                    }
                                    else if (IsTruckBackOpen)
                                    {
                                        NativeFunction.CallByName<uint>("SET_VEHICLE_DOOR_SHUT", Globals.TruckUsed, Routes.Route.TruckBackDoorIndex,
                                            false);
                                        Globals.TruckUsed.IndicatorLightsStatus = VehicleIndicatorLightsStatus.Off;
                                        IsTruckBackOpen = false;
                                    }
                                });
                            }
                        }
                    }

                    // Yielding once per pass makes the loop run about once per frame without
                    // stalling the game.
                    GameFiber.Yield();
                }
            });
        }

        /// <summary>
        /// Does not reset the counters, so their last values stay readable until Controls runs
        /// again.
        /// </summary>
        public static void StopControls()
        {
            _activeControl = false;
        }
    }
}

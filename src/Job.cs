/*
 * Takes the player from picking a base to starting a route. Initialize stores the base and its
 * truck, dresses the player as a garbage worker and plays a camera sweep with fading titles. It
 * then freezes the player in front of a close-up camera and shows the route menu. StartRoute
 * records the job and hands off to Driver or Picker. These spawn the AI crew for the seats the
 * player does not take, delete the close-up camera, place the player by the truck and call
 * Route.Start. GoOnDuty plays a separate title sequence. Every method sleeps or yields, so each
 * must run inside a GameFiber.
 */
using System.Drawing;
using System.Windows.Forms;

using RAGENativeUI;
using RAGENativeUI.Elements;

using Rage;
using Rage.Native;

using San_Andreas_TrashMaster;
using San_Andreas_TrashMaster.Bases;
using San_Andreas_TrashMaster.Entities.Peds;
using San_Andreas_TrashMaster.Entities.Vehicles;
using San_Andreas_TrashMaster.Enums;
using San_Andreas_TrashMaster.Menus;
using San_Andreas_TrashMaster.Routes;
using San_Andreas_TrashMaster.Util;

using Graphics = Rage.Graphics;

namespace San_Andreas_TrashMaster
{
    public static class Job
    {
        /// <summary>
        /// Initialize creates this camera, and Driver or Picker deletes it, so either of those
        /// needs Initialize to have run first.
        /// </summary>
        private static Camera _cam;
        /// <summary>
        /// Initialize and GoOnDuty share this camera, and each destroys it at the end of its
        /// sequence.
        /// </summary>
        private static Cam _cinematicCam;
        /// <summary>
        /// Set by Initialize and later passed to Route.Start by Driver and Picker.
        /// </summary>
        private static Base _base;

        #region Initialization

        public static void Initialize(Base b)
        {
            _base = b;
            Globals.TruckUsed = _base.Truck;
            Game.FadeScreenOut(2000);
            GameFiber.Sleep(2000);

            NativeFunction.CallByName<uint>("DISPLAY_HUD", false);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", false);

            Game.LocalPlayer.Character.RelationshipGroup = Globals.RelationGroup;
            Game.LocalPlayer.Model = "s_m_y_garbage";

            PluginCommon.DisEnableGameControl(false, GameControl.Enter);

            // Both texts start at alpha 0, so they are invisible until the loop raises their
            // alpha.
            ResText title = new ResText("San Andreas TrashMaster", new Point(1885, 745), 1.75f, Color.FromArgb(0, Color.White), Common.EFont.ChaletComprimeCologne, ResText.Alignment.Right);
            ResText base_name = new ResText(b.Name, new Point(1770, 795), 1.75f, Color.FromArgb(0, 0, 119, 255), Common.EFont.HouseScript, ResText.Alignment.Right);

            // The camera starts 20.5 units ahead of the truck and 2.5 up, with its yaw turned 180
            // degrees to face the truck.
            _cinematicCam = Cam.Create(b.Truck.Position + b.Truck.ForwardVector * 20.5f + Vector3.WorldUp * 2.5f, new Vector3(b.Truck.Rotation.Pitch,
                                                                                                                            b.Truck.Rotation.Roll,
                                                                                                                            b.Truck.Heading - 180), 60f);
            Cam.RenderingCamera = _cinematicCam;

            int cycle = 0;
            // Each counter equals cycle minus 45, so alpha is set only for cycles 46 to 299,
            // rising from 1 to 254. After that the last value, 254, stays in place.
            int titleColor = -45;
            int baseColor = -45;

            // Set the initial position
            Game.LocalPlayer.Character.Position = _base.SelectMenuPlayerPosition;
            Game.LocalPlayer.Character.Heading = _base.SelectMenuPlayerHeading;

            Game.FadeScreenIn(2000);
            if (Globals.Settings.ShowCinematics) {
                // Runs 605 frames, each lifting the camera 0.25 and pulling it 0.1675 back along
                // the truck's forward axis. The 3.5-second fade-out starts at cycle 365.
                while (cycle < 605) {
                    _cinematicCam.PointAt(b.Truck);
                    _cinematicCam.Position += Vector3.WorldUp * 0.25f + b.Truck.ForwardVector * -0.1675f;

                    cycle++;
                    titleColor++;
                    baseColor++;

                    if (titleColor > 0 && titleColor < 255) title.Color = Color.FromArgb(titleColor, Color.White);
                    if (baseColor > 0 && baseColor < 255) base_name.Color = Color.FromArgb(baseColor, 0, 119, 255);

                    title.Draw();
                    base_name.Draw();

                    if (cycle == 365) Game.FadeScreenOut(3500);

                    GameFiber.Yield();
                }
            }

            // When cinematics are off, the camera is destroyed at once and only the sleep remains.
            _cinematicCam.Destroy();
            GameFiber.Sleep(1755);

            // The camera sits 0.875 in front of the player and 0.7 up, turned to face them, and
            // the player is frozen so they stay in frame while the route menu is open.
            _cam = new Camera(true);
            _cam.Position = Game.LocalPlayer.Character.Position + Game.LocalPlayer.Character.ForwardVector * 0.875f + Vector3.WorldUp * 0.7f;
            _cam.SetRotationYaw(Game.LocalPlayer.Character.Heading - 180f);
            _cam.FOV = 65.0f;

            Game.LocalPlayer.Character.IsPositionFrozen = true;

            Game.FadeScreenIn(2000);
            GameFiber.Sleep(2000);

            SelectRouteMenu.MainMenu.Visible = true;
        }

        #endregion Initialization

        #region Job Start

        public static void StartRoute(Route route, EJobType job)
        {
            Globals.IsRouteActive = true;
            Globals.JobSelected = job;

            // Any job other than Driver or Picker only sets the two flags and starts nothing.
            if (job == EJobType.Driver) Driver(route);
            else if (job == EJobType.Picker) Picker(route);
        }

        public static void Driver(Route route)
        {
            Game.FadeScreenOut(1500);
            GameFiber.Sleep(1500);

            NativeFunction.CallByName<uint>("DISPLAY_HUD", true);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", true);

            // The player drives, so two AI crew members take seats 1 and 2, and
            // BlockPermanentEvents keeps them from reacting to world events.
            Globals.Companion = new GarbageMan(Vector3.Zero, 0f);
            Globals.Companion.WarpIntoVehicle(Globals.TruckUsed, 1);
            Globals.Companion.BlockPermanentEvents = true;

            Globals.Companion2 = new GarbageMan(Vector3.Zero, 0f);
            Globals.Companion2.WarpIntoVehicle(Globals.TruckUsed, 2);
            Globals.Companion2.BlockPermanentEvents = true;

            Game.LocalPlayer.Character.IsPositionFrozen = false;
            _cam.Delete();

            // The player is placed 6.25 units ahead of the truck and turned to face it before
            // being told to enter.
            Game.LocalPlayer.Character.Position = Globals.TruckUsed.Position + Globals.TruckUsed.ForwardVector * 6.25f;
            Game.LocalPlayer.Character.Heading = Game.LocalPlayer.Character.GetHeadingTowardsEntity(Globals.TruckUsed);

            Game.FadeScreenIn(1500);
            GameFiber.Sleep(1500);
            Game.DisplaySubtitle("Enter the truck", 2500);

            route.Start(EJobType.Driver, _base);
        }

        public static void Picker(Route route)
        {
            Game.FadeScreenOut(1500);
            GameFiber.Sleep(1500);

            NativeFunction.CallByName<uint>("DISPLAY_HUD", true);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", true);

            // The player picks up trash, so an AI driver takes seat -1, the driver's seat, and a
            // companion takes seat 1. The native call then sets that driver's driving ability.
            Globals.Driver = new GarbageMan(Vector3.Zero, 0f);
            Globals.Driver.WarpIntoVehicle(Globals.TruckUsed, -1);
            Globals.Driver.BlockPermanentEvents = true;
            NativeFunction.CallByName<uint>("SET_DRIVER_ABILITY", Globals.Driver, 100.0f);

            Globals.Companion = new GarbageMan(Vector3.Zero, 0f);
            Globals.Companion.WarpIntoVehicle(Globals.TruckUsed, 1);
            Globals.Companion.BlockPermanentEvents = true;

            Game.LocalPlayer.Character.IsPositionFrozen = false;
            _cam.Delete();

            Game.LocalPlayer.Character.Position = Globals.TruckUsed.Position + Globals.TruckUsed.ForwardVector * 6.25f;
            Game.LocalPlayer.Character.Heading = Game.LocalPlayer.Character.GetHeadingTowardsEntity(Globals.TruckUsed);

            Game.FadeScreenIn(1500);
            GameFiber.Sleep(1500);
            Game.DisplaySubtitle("Enter the truck", 2500);

            route.Start(EJobType.Picker, _base);
        }

        #endregion Job Start

        #region On Duty

        /// <summary>
        /// The camera's rotation is taken from b.Truck, so the base must already have a spawned
        /// truck.
        /// </summary>
        public static void GoOnDuty(Base b)
        {
            Game.FadeScreenOut(2000);
            GameFiber.Sleep(2000);

            NativeFunction.CallByName<uint>("DISPLAY_HUD", false);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", false);

            Game.LocalPlayer.Character.RelationshipGroup = Globals.RelationGroup;
            Game.LocalPlayer.Model = "s_m_y_garbage";

            Size resolution = Game.Resolution;
            Point center = new Point(resolution.Width / 2, resolution.Height / 2);

            ResText title = new ResText("San Andreas TrashMaster", new Point(center.X, center.Y - 90), 2.75f, Color.FromArgb(0, Color.White), Common.EFont.HouseScript, ResText.Alignment.Centered);
            ResText by_lorrono = new ResText("by Dana Whitfield", new Point(center.X, center.Y + 25), 1.9225f, Color.FromArgb(0, 0, 119, 255), Common.EFont.HouseScript, ResText.Alignment.Centered);

            // The camera starts from a point around the player within a 12.5 radius, then moves
            // 20.5 along the player's forward vector and 2.5 up.
            _cinematicCam = Cam.Create(Game.LocalPlayer.Character.Position.AroundPosition(12.5f) + Game.LocalPlayer.Character.ForwardVector * 20.5f + Vector3.WorldUp * 2.5f, new Vector3(b.Truck.Rotation.Pitch,
                                                                                                                            b.Truck.Rotation.Roll,
                                                                                                                            b.Truck.Heading - 180), 60f);
            Cam.RenderingCamera = _cinematicCam;

            int cycle = 0;
            // Uses the same alpha schedule as Initialize, fading in over cycles 46 to 299.
            int titleColor = -45;
            int baseColor = -45;

            Game.FadeScreenIn(2000);
            if (Globals.Settings.ShowCinematics) {
                while (cycle < 600) {
                    _cinematicCam.PointAt(Game.LocalPlayer.Character);
                    // Over 600 frames the camera climbs 150 units and drifts 180 west and 136.5
                    // south. The fade-out starts at cycle 390.
                    _cinematicCam.Position += Vector3.WorldUp * 0.25f + Vector3.WorldWest * 0.3f + Vector3.WorldSouth * 0.2275f;

                    cycle++;
                    titleColor++;
                    baseColor++;

                    if (titleColor > 0 && titleColor < 255) title.Color = Color.FromArgb(titleColor, Color.White);
                    if (baseColor > 0 && baseColor < 255) by_lorrono.Color = Color.FromArgb(baseColor, 0, 119, 255);

                    title.Draw();
                    by_lorrono.Draw();

                    if (cycle == 390) Game.FadeScreenOut(3500);

                    GameFiber.Yield();
                }
            }

            _cinematicCam.Destroy();

            new Camera(true).Delete();

            NativeFunction.CallByName<uint>("DISPLAY_HUD", true);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", true);

            // The HUD comes back while the screen is black, and the fade-in follows about two
            // seconds later.
            GameFiber.Sleep(2055);
            Game.FadeScreenIn(2000);
        }

        #endregion On Duty
    }
}

/*
 * Runs a truck customization showroom for one garage location and stores the prices of the
 * upgrades it sells. Garages are XML-serialized, and the fields marked [XmlIgnore] are runtime
 * handles only. EnterGarage fades to black and calls StartShowroom, which spawns a slowly rotating
 * display truck, aims a camera at it and opens a CustomizeTruckMenu. When that menu closes,
 * ExitShowroom reverses the setup, rebuilds the bases and saves. Both transitions call
 * GameFiber.Sleep, so they have to run inside a fiber.
 */
using System.Xml.Serialization;
using San_Andreas_TrashMaster.Util;
using San_Andreas_TrashMaster.Menus;
using San_Andreas_TrashMaster.Entities.Vehicles;
using Rage;
using Rage.Native;

namespace San_Andreas_TrashMaster.Garage
{
    public class Garage
    {
        /// <summary>
        /// The showroom always uses these fixed world points, whichever garage was entered.
        /// </summary>
        [XmlIgnore] public static Vector3 ShowroomTruckPosition = new Vector3(-334.88f, -137.46f, 39.0f);
        [XmlIgnore] public static Vector3 ShowroomCamPosition = new Vector3(-343.8f, -130.62f, 39.0f);

        /// <summary>
        /// Only these four public fields are serialized. Create and StartShowroom rebuild the
        /// ignored members below on each run.
        /// </summary>
        public Vector3 BlipPosition;
        public float PaintCost;
        public float SpeedUpgradeCost;
        public float HornCost;

        [XmlIgnore] public Blip Blip;
        [XmlIgnore] public TrashTruck ShowTruck;
        [XmlIgnore] private bool _isShowroomActive;
        [XmlIgnore] public Cam ShowroomCam;
        [XmlIgnore] public CustomizeTruckMenu Menu;

        #region Default garages

        private static Garage _defaultGarage = new Garage()
        {
            BlipPosition = new Vector3(-364.27f, -131.9f, 38.68f),
            PaintCost = 1999.95f,
            SpeedUpgradeCost = 999.99f,
            HornCost = 799.99f
        };

        public static Garage DefaultGarage => _defaultGarage;

        private static Garage _defaultGarage2 = new Garage()
        {
            BlipPosition = new Vector3(713.68f, -1083.91f, 22.34f),
            PaintCost = 1499.99f,
            SpeedUpgradeCost = 775.95f,
            HornCost = 499.99f
        };

        public static Garage DefaultGarage2 => _defaultGarage2;

        #endregion Default garages

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to load garages.
        /// </summary>
        public Garage()
        {
        }

        public void Create()
        {
            Blip = new Blip(BlipPosition) { Sprite = (BlipSprite)402, Scale = 1.765f };
        }

        public void CleanUp()
        {
            // Create must have run first, or Blip is null.
            Blip.Delete();
        }

        public void StartShowroom()
        {
            NativeFunction.CallByName<uint>("DISPLAY_HUD", false);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", false);

            // The player is placed six units above the display truck and frozen there while the
            // camera shows the truck.
            Game.LocalPlayer.Character.Position = ShowroomTruckPosition + Vector3.WorldUp * 6;
            Game.LocalPlayer.Character.IsPositionFrozen = true;

            _isShowroomActive = true;
            ShowTruck = new TrashTruck(ShowroomTruckPosition, 0f);
            ShowTruck.SetColors(SaveFunct.SaveInstance.TruckSettings.Color, ShowTruck.GetColors().SecondaryColor);

            ShowroomCam = Cam.Create(ShowroomCamPosition, Vector3.Zero, 60f);
            Cam.RenderingCamera = ShowroomCam;
            ShowroomCam.PointAt(ShowTruck);

            Menu = new CustomizeTruckMenu(this);
            Menu.MainMenu.Visible = true;

            // The truck turns 0.345 degrees each frame until ExitShowroom clears
            // _isShowroomActive. At 60 fps that is about 20.7 degrees a second, or one full turn
            // every 17 seconds.
            GameFiber.StartNew(delegate { while (_isShowroomActive) { ShowTruck.Heading += 0.345f; GameFiber.Yield(); } });
        }

        public void ExitShowroom()
        {
            Game.FadeScreenOut(2000);
            GameFiber.Sleep(2000);

            // Clearing the flag ends the rotation fiber on its next loop, before the truck it
            // turns is deleted.
            _isShowroomActive = false;
            if (ShowTruck.Exists()) ShowTruck.Delete();
            ShowroomCam.Destroy();
            new Camera(true).Delete();

            Game.LocalPlayer.Character.Position = BlipPosition;
            Game.LocalPlayer.Character.IsPositionFrozen = false;

            // The bases are torn down, reloaded and recreated with short pauses, and then
            // everything is saved so the purchases made in the menu persist.
            Globals.CleanUpBases(); GameFiber.Sleep(50); Globals.LoadBases();
            GameFiber.Sleep(50);
            Globals.CreateBases();
            SaveFunct.Save();

            NativeFunction.CallByName<uint>("DISPLAY_HUD", true);
            NativeFunction.CallByName<uint>("DISPLAY_RADAR", true);

            Game.FadeScreenIn(2000);
            GameFiber.Sleep(2000);
        }

        /// <summary>
        /// This blocks for about six seconds in total: two for the fade out, two after the showroom
        /// starts, and two more while the screen fades back in.
        /// </summary>
        public static void EnterGarage(Garage garage)
        {
            Game.FadeScreenOut(2000);
            GameFiber.Sleep(2000);

            garage.StartShowroom();
            GameFiber.Sleep(2000);

            Game.FadeScreenIn(2000);
        }
    }
}

using System.Drawing;
using System.Globalization;
using System.Reflection;
using Rage;
using Rage.Native;
using San_Andreas_TrashMaster.Enums;

namespace San_Andreas_TrashMaster.Util
{
    public static class PluginCommon
    {
        /// <summary>
        /// Tells the player and the log when the running RAGE Plugin Hook is older than the
        /// minimum, given as major.minor (0.25 is version 0.25). Loading carries on either way.
        /// </summary>
        public static void CheckRPHVersion(float minimumVersion)
        {
            System.Version running = Game.ProductVersion;
            if (float.Parse(running.Major + "." + running.Minor, CultureInfo.InvariantCulture) < minimumVersion)
            {
                Game.DisplayNotification("~r~San Andreas TrashMaster:~n~RAGE Plugin Hook " + running + " is older than " + minimumVersion + ", update it");
                Logger.LogTrivial("<WARNING> RAGE Plugin Hook " + running + " is older than the minimum " + minimumVersion);
            }
        }

        /// <summary>
        /// The crew's group and the player's group are companions both ways, so neither attacks
        /// the other.
        /// </summary>
        public static void SetRelationships()
        {
            RelationshipGroup playerGroup = Game.LocalPlayer.Character.RelationshipGroup;
            Game.SetRelationshipBetweenRelationshipGroups(Globals.RelationGroup, playerGroup, Relationship.Companion);
            Game.SetRelationshipBetweenRelationshipGroups(playerGroup, Globals.RelationGroup, Relationship.Companion);
        }

        public static string CurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Draws a game marker for this frame; call it every frame it should stay on screen.
        /// </summary>
        public static void DrawMarker(EMarkerType type, Vector3 position, Vector3 direction, Vector3 rotation, Vector3 scale, Color color, bool bobUpAndDown = false)
        {
            NativeFunction.CallByName<uint>("DRAW_MARKER", (int)type, position.X, position.Y, position.Z, direction.X, direction.Y, direction.Z,
                rotation.X, rotation.Y, rotation.Z, scale.X, scale.Y, scale.Z, (int)color.R, (int)color.G, (int)color.B, (int)color.A,
                bobUpAndDown, false, 2, false, null, null, false);
        }

        /// <summary>
        /// Enables or disables the controls; a disabled control stays off for the current frame.
        /// </summary>
        public static void DisEnableGameControl(bool enable, params GameControl[] controls)
        {
            foreach (GameControl control in controls)
            {
                NativeFunction.CallByName<uint>(enable ? "ENABLE_CONTROL_ACTION" : "DISABLE_CONTROL_ACTION", 0, (int)control, true);
            }
        }
    }
}

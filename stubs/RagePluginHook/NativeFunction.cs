// Stand-in for the game's natives behind RAGE Plugin Hook's NativeFunction (not the real SDK):
// one table of the names and hashes that are called. Natives that only draw or set what the
// stand-in has no use for do nothing; the rest do their work on the stand-in's world, cameras,
// controls and screen.
// A name or hash that is not in the table throws, so nothing passes unseen.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;

namespace Rage.Native
{
    public static class NativeFunction
    {
        private static readonly Dictionary<ulong, string> Hashes = new Dictionary<ulong, string>
        {
            [0xA571D46727E2B718] = "IS_USING_KEYBOARD_AND_MOUSE",
            [0x0499D7B09FC9B407] = "GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING"
        };

        private static readonly string[] IdleNatives =
        {
            "DISPLAY_HUD", "DISPLAY_RADAR", "SET_DRIVER_ABILITY", "SET_ACTIVATE_OBJECT_PHYSICS_AS_SOON_AS_IT_IS_UNFROZEN",
            "RENDER_SCRIPT_CAMS", "SET_CAM_ACTIVE", "POINT_CAM_AT_ENTITY", "DESTROY_CAM", "DRAW_MARKER", "PLAY_SOUND_FRONTEND",
            "DRAW_RECT", "SET_TEXT_FONT", "SET_TEXT_SCALE",
            "SET_TEXT_JUSTIFICATION", "SET_TEXT_WRAP", "SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT",
            "SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT", "SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL", "END_SCALEFORM_MOVIE_METHOD"
        };

        /// <summary>
        /// A camera's handle is its place in this list of camera positions, counted from 1.
        /// </summary>
        private static readonly List<Vector3> CamPositions = new List<Vector3>();
        /// <summary>
        /// A movie's handle is its place in this list, counted from 1.
        /// </summary>
        private static readonly List<Movie> Movies = new List<Movie>();
        private static readonly Dictionary<string, Func<object[], object>> Table = new Dictionary<string, Func<object[], object>>
        {
            ["IS_USING_KEYBOARD_AND_MOUSE"] = a => Game.LastInputWasKeyboard,
            ["GET_CONTROL_INSTRUCTIONAL_BUTTONS_STRING"] = a => ((GameControl)I(a[1])).ToString(),
            ["DISABLE_CONTROL_ACTION"] = Set(a => Game.DisabledControls.Add((GameControl)I(a[1]))),
            ["ENABLE_CONTROL_ACTION"] = Set(a => Game.DisabledControls.Remove((GameControl)I(a[1]))),
            ["IS_DISABLED_CONTROL_PRESSED"] = a => Game.Controls.Contains((GameControl)I(a[1])),
            ["TASK_VEHICLE_DRIVE_TO_COORD_LONGRANGE"] = Set(a =>
            {
                var vehicle = (Vehicle)a[1];
                Vector3 target = V(a, 2);
                float speed = F(a[5]), stopRange = F(a[7]);
                ((Ped)a[0]).Tasks.Give(seconds => vehicle.DriveTo(target, speed, stopRange, seconds));
            }),
            ["SET_VEHICLE_DOOR_OPEN"] = Set(a => ((Vehicle)a[0]).OpenDoors.Add(I(a[1]))),
            ["SET_VEHICLE_DOOR_SHUT"] = Set(a => ((Vehicle)a[0]).OpenDoors.Remove(I(a[1]))),
            ["SET_VEHICLE_COLOURS"] = Set(a =>
            {
                ((Vehicle)a[0]).PrimaryColor = I(a[1]);
                ((Vehicle)a[0]).SecondaryColor = I(a[2]);
            }),
            ["GET_VEHICLE_COLOURS"] = Set(a =>
            {
                a[1] = ((Vehicle)a[0]).PrimaryColor;
                a[2] = ((Vehicle)a[0]).SecondaryColor;
            }),
            // No roads: the closest node is the point itself and it heads north (0).
            ["GET_CLOSEST_VEHICLE_NODE_WITH_HEADING"] = a =>
            {
                a[3] = V(a, 0);
                a[4] = 0f;
                return true;
            },
            ["CREATE_CAM_WITH_PARAMS"] = a =>
            {
                CamPositions.Add(V(a, 1));
                return CamPositions.Count;
            },
            ["GET_CAM_COORD"] = a => CamPositions[I(a[0]) - 1],
            ["SET_CAM_COORD"] = Set(a => CamPositions[I(a[0]) - 1] = V(a, 1)),
            // Text: the game draws what the components spell, in the colour set before.
            ["SET_TEXT_COLOUR"] = Set(a => ScreenText.Alpha = I(a[3])),
            ["BEGIN_TEXT_COMMAND_DISPLAY_TEXT"] = Set(a => ScreenText.Caption = ""),
            ["ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME"] = Set(a => ScreenText.Caption += (string)a[0]),
            ["END_TEXT_COMMAND_DISPLAY_TEXT"] = Set(a =>
            {
                if (ScreenText.Alpha > 0 && !string.IsNullOrWhiteSpace(ScreenText.Caption)) Host.Draw(F(a[1]), ScreenText.Caption);
            }),
            ["DRAW_SPRITE"] = Set(a => Host.Draw(F(a[3]) - F(a[5]) / 2f, "[" + a[1] + "]")),
            ["REQUEST_SCALEFORM_MOVIE"] = a =>
            {
                if (!Movies.Exists(m => m.Name == (string)a[0])) Movies.Add(new Movie { Name = (string)a[0] });
                return Movies.FindIndex(m => m.Name == (string)a[0]) + 1;
            },
            ["BEGIN_SCALEFORM_MOVIE_METHOD"] = Set(a => Movie.Current = Movies[I(a[0]) - 1]),
            ["SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING"] = Set(a =>
            {
                if (!string.IsNullOrEmpty((string)a[0])) Movie.Current.Strings.Add((string)a[0]);
            }),
            ["DRAW_SCALEFORM_MOVIE_FULLSCREEN"] = Set(a => Movies[I(a[0]) - 1].Draw(1f)),
            ["DRAW_SCALEFORM_MOVIE"] = Set(a => Movies[I(a[0]) - 1].Draw(F(a[2]) - F(a[4]) / 2f))
        };

        static NativeFunction()
        {
            foreach (string name in IdleNatives)
                Table[name] = a => null;
        }

        public static T CallByName<T>(string name, params object[] arguments)
        {
            object result = Call(name, arguments);
            if (result == null) return default(T);
            return result is T value ? value : (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }

        public static T CallByHash<T>(ulong hash, params object[] arguments)
        {
            if (!Hashes.TryGetValue(hash, out string name))
                throw new NotSupportedException("Native 0x" + hash.ToString("X16") + " is not in the stand-in's table");
            return CallByName<T>(name, arguments);
        }

        /// <summary>
        /// Natives called by name as methods; out arguments get the native's answers.
        /// </summary>
        public static dynamic Natives { get; } = new NativeCaller();

        private static object Call(string name, object[] arguments)
        {
            if (!Table.TryGetValue(name, out Func<object[], object> native))
                throw new NotSupportedException("Native " + name + " is not in the stand-in's table");
            return native(arguments);
        }

        /// <summary>
        /// A native that only does something and answers nothing.
        /// </summary>
        private static Func<object[], object> Set(Action<object[]> native)
        {
            return a =>
            {
                native(a);
                return null;
            };
        }

        private static float F(object value)
        {
            return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        private static int I(object value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        private static Vector3 V(object[] arguments, int first)
        {
            return new Vector3(F(arguments[first]), F(arguments[first + 1]), F(arguments[first + 2]));
        }

        private sealed class NativeCaller : DynamicObject
        {
            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                result = Call(binder.Name, args);
                return true;
            }
        }

        private static class ScreenText
        {
            internal static string Caption = "";
            internal static int Alpha = 255;
        }

        /// <summary>
        /// A scaleform movie shows the texts of the methods called since it was last drawn.
        /// </summary>
        private sealed class Movie
        {
            internal static Movie Current;
            internal string Name;
            internal readonly List<string> Strings = new List<string>();

            internal void Draw(float top)
            {
                if (Strings.Count > 0) Host.Draw(top, "{" + Name + ": " + string.Join(" ", Strings) + "}");
                Strings.Clear();
            }
        }
    }
}

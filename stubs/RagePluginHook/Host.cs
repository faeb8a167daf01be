// Stand-in for RAGE Plugin Hook itself (not the real program): a console host, run in a game
// folder as `mono RagePluginHookSDK.exe Plugins/<plugin>.dll`. It loads the plugin, runs its entry
// point in a fiber, steps frames of game time and reads one typed command a line (see README.md).
// What the game shows is printed when it appears or changes: notifications, subtitles, help texts,
// log lines, and the screen's drawn texts, sprites and menus, one line per screen row.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rage.Attributes;

namespace Rage
{
    internal static class Host
    {
        private static readonly Dictionary<string, MethodInfo> Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<Tuple<float, string>> Drawn = new List<Tuple<float, string>>();
        private static List<string> _screen = new List<string>();
        private static bool _loaded;

        private static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono RagePluginHookSDK.exe Plugins/<plugin>.dll");
                return 2;
            }

            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string name = new AssemblyName(e.Name).Name;
                if (name == typeof(Host).Assembly.GetName().Name) return typeof(Host).Assembly;
                return File.Exists(name + ".dll") ? Assembly.LoadFrom(Path.GetFullPath(name + ".dll")) : null;
            };
            Assembly plugin = Assembly.LoadFrom(args[0]);
            var attribute = plugin.GetCustomAttribute<PluginAttribute>();
            MethodInfo[] methods = plugin.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)).ToArray();
            MethodInfo entry = methods.FirstOrDefault(m => attribute?.EntryPoint != null
                ? m.DeclaringType.FullName + "." + m.Name == attribute.EntryPoint
                : m.Name == "Main" && m.GetParameters().Length == 0);
            if (entry == null)
            {
                Console.Error.WriteLine("no entry point in " + args[0]);
                return 2;
            }
            foreach (MethodInfo method in methods.Where(m => m.IsDefined(typeof(ConsoleCommandAttribute))))
                Commands[method.Name] = method;

            Print("[host] loading plugin " + (attribute?.Name ?? plugin.GetName().Name));
            _loaded = true;
            GameFiber.StartNew((ThreadStart)Delegate.CreateDelegate(typeof(ThreadStart), entry));
            Step(1000);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Run(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException)
                {
                    Print("[host] cannot run \"" + line.Trim() + "\": " + e.Message);
                }
            }
            return 0;
        }

        private static void Run(string[] words)
        {
            if (words.Length == 0) return;
            Ped player = Game.LocalPlayer.Character;
            switch (words[0].ToLowerInvariant())
            {
                case "wait":
                    Step(int.Parse(words[1]));
                    break;
                case "key":
                    var key = (Keys)Enum.Parse(typeof(Keys), words[1], true);
                    int held = Math.Max(words.Length > 2 ? int.Parse(words[2]) : 0, Game.FrameMs);
                    Game.LastInputWasKeyboard = true;
                    Game.KeysDown.Add(key);
                    Game.KeysHeldUntil[key] = Game.Time + held;
                    Step(held);
                    break;
                case "button":
                    Game.Buttons.Add((ControllerButtons)Enum.Parse(typeof(ControllerButtons), words[1], true));
                    Game.LastInputWasKeyboard = false;
                    Step(Game.FrameMs);
                    break;
                case "control":
                    Game.Controls.Add((GameControl)Enum.Parse(typeof(GameControl), words[1], true));
                    Step(Game.FrameMs);
                    break;
                case "tp":
                    player.Tasks.Clear();
                    player.Position = words.Length == 4 ? Vector(words, 1) : World.Entities.First(e => e.Handle == uint.Parse(words[1])).GetOffsetPosition(Vector(words, 2));
                    break;
                case "drive":
                    Vehicle vehicle = player.CurrentVehicle ?? throw new ArgumentException("the player sits in no vehicle");
                    Vector3 target = Vector(words, 1);
                    vehicle.Heading = MathHelper.ConvertDirectionToHeading(target - vehicle.Position);
                    vehicle.Position = target;
                    vehicle.Speed = 0f;
                    break;
                case "exit":
                    player.LeaveVehicle();
                    break;
                case "kill":
                    player.Health = 0;
                    break;
                case "console":
                    if (!_loaded || !Commands.TryGetValue(words[1], out MethodInfo command))
                        throw new ArgumentException("no console command " + words[1]);
                    ParameterInfo[] parameters = command.GetParameters();
                    object[] values = parameters.Select((p, i) => Convert.ChangeType(words[i + 2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                    GameFiber.StartNew(() => command.Invoke(null, values));
                    Step(Game.FrameMs);
                    break;
                case "state":
                    PrintState(player);
                    break;
                default:
                    throw new ArgumentException("unknown command");
            }
        }

        private static Vector3 Vector(string[] words, int first)
        {
            return new Vector3(float.Parse(words[first]), float.Parse(words[first + 1]), float.Parse(words[first + 2]));
        }

        private static void PrintState(Ped player)
        {
            Print("[state] player " + player.Model + " " + player.Position + " heading " + player.Heading.ToString("0.0") + (player.IsAlive ? " alive" : " dead") + Seat(player));
            foreach (Entity entity in World.Entities.Where(e => e != player))
            {
                string line = "[state] " + entity.Handle + " " + entity.Model + " " + entity.Position + " heading " + entity.Heading.ToString("0.0");
                if (entity is Ped ped) line += Seat(ped);
                if (entity is Object bag && bag.IsAttached()) line += " attached to " + bag.Parent.Handle;
                if (entity is Vehicle vehicle)
                    line += " colours " + vehicle.PrimaryColor + "/" + vehicle.SecondaryColor + " top speed " + vehicle.TopSpeed + (vehicle.OpenDoors.Count > 0 ? " open doors " + string.Join(",", vehicle.OpenDoors) : "");
                Print(line);
            }
            foreach (Blip blip in World.Blips.Where(b => b.IsValid()))
                Print("[state] blip " + blip.Sprite + " " + blip.Color.Name + " " + blip.Position + (blip.IsRouteEnabled ? " route" : ""));
        }

        private static string Seat(Ped ped)
        {
            return ped.CurrentVehicle != null ? " in " + ped.CurrentVehicle.Handle + " seat " + ped.SeatIndex : "";
        }

        /// <summary>
        /// Steps frames until the game time has moved on by the duration (at least one frame). In
        /// each frame the tasks move on, every due fiber runs until it yields, then FrameRender is
        /// raised and the screen is printed if it changed.
        /// </summary>
        private static void Step(int duration)
        {
            long end = Game.Time + duration;
            do
            {
                // Each frame adds a fixed 20 ms of game time here, whereas in the game the time a
                // frame takes varies with the frame rate.
                Game.Time += Game.FrameMs;
                World.Tick(Game.FrameMs / 1000f);
                GameFiber.RunDue();
                try
                {
                    Game.RaiseFrameRender();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                PrintScreen();
                Game.EndFrame();
            } while (Game.Time < end);
        }

        internal static void Print(string line)
        {
            Console.WriteLine(line);
        }

        /// <summary>
        /// A text or sprite drawn this frame, by its top on the screen (0 to 1).
        /// </summary>
        internal static void Draw(float top, string text)
        {
            Drawn.Add(Tuple.Create(top, text));
        }

        /// <summary>
        /// What is drawn one after another at the same height makes one row of the screen.
        /// </summary>
        private static void PrintScreen()
        {
            var rows = new List<string>();
            float lastTop = float.NaN;
            foreach (Tuple<float, string> drawn in Drawn)
            {
                if (rows.Count > 0 && Math.Abs(drawn.Item1 - lastTop) < 0.01f)
                    rows[rows.Count - 1] += " " + drawn.Item2;
                else
                    rows.Add(drawn.Item2);
                lastTop = drawn.Item1;
            }
            Drawn.Clear();
            if (rows.SequenceEqual(_screen)) return;
            _screen = rows;
            Print(rows.Count == 0 ? "[screen] clear" : "[screen]" + string.Concat(rows.Select(r => Environment.NewLine + "  " + r)));
        }

        internal static void Unload()
        {
            if (!_loaded) return;
            _loaded = false;
            Game.RemoveFrameRenderHandlers();
            GameFiber.AbortAll();
            Print("[host] plugin unloaded");
        }

        internal static void Crash(Exception e)
        {
            Print("[host] unhandled exception: " + ((e as TargetInvocationException)?.InnerException ?? e));
            Unload();
        }
    }
}

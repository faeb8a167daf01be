// Stand-in for RAGE Plugin Hook's Game class (not the real SDK): the player, one frame's input,
// the texts the game shows, fades, respawn and relationships. What the game shows goes to the
// host's output (Host.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Rage
{
    public class GraphicsEventArgs : EventArgs
    {
    }

    /// <summary>
    /// RAGE Plugin Hook's drawing surface of a frame; the plugin draws through natives instead.
    /// </summary>
    public sealed class Graphics
    {
    }

    public static class Game
    {
        /// <summary>
        /// Every frame is this many milliseconds of game time.
        /// </summary>
        internal const int FrameMs = 20;
        internal static long Time;

        // One frame's input, set by the host before the frame and cleared after it.
        internal static readonly HashSet<Keys> KeysDown = new HashSet<Keys>();
        internal static readonly Dictionary<Keys, long> KeysHeldUntil = new Dictionary<Keys, long>();
        internal static readonly HashSet<ControllerButtons> Buttons = new HashSet<ControllerButtons>();
        internal static readonly HashSet<GameControl> Controls = new HashSet<GameControl>();
        internal static readonly HashSet<GameControl> DisabledControls = new HashSet<GameControl>();
        internal static bool LastInputWasKeyboard = true;

        private static readonly Shown Help = new Shown("help");
        private static readonly Shown Subtitle = new Shown("subtitle");

        public static Player LocalPlayer { get; } = new Player();
        public static bool DisableAutomaticRespawn { get; set; }
        public static bool FadeScreenOutOnDeath { get; set; } = true;

        public static Size Resolution
        {
            get { return new Size(1920, 1080); }
        }

        public static Version ProductVersion
        {
            get { return typeof(Game).Assembly.GetName().Version; }
        }

        public static event EventHandler<GraphicsEventArgs> FrameRender;

        public static void LogTrivial(string text)
        {
            Host.Print("[log] " + text);
        }

        public static void DisplayNotification(string text)
        {
            Host.Print("[notification] " + text);
        }

        public static void DisplaySubtitle(string text, int time)
        {
            Subtitle.Show(text, time);
        }

        public static void DisplayHelp(string text)
        {
            DisplayHelp(text, 5000);
        }

        public static void DisplayHelp(string text, int time)
        {
            Help.Show(text, time);
        }

        /// <summary>
        /// True in the frame the key went down.
        /// </summary>
        public static bool IsKeyDown(Keys key)
        {
            return KeysDown.Contains(key);
        }

        public static bool IsKeyDownRightNow(Keys key)
        {
            return KeysHeldUntil.TryGetValue(key, out long until) && Time <= until;
        }

        public static bool IsControllerButtonDown(ControllerButtons button)
        {
            return Buttons.Contains(button);
        }

        /// <summary>
        /// A control disabled this frame reads false here and true through IS_DISABLED_CONTROL_PRESSED.
        /// </summary>
        public static bool IsControlPressed(int index, GameControl control)
        {
            return Controls.Contains(control) && !DisabledControls.Contains(control);
        }

        /// <summary>
        /// The host presses a control for one frame, so a pressed control was just pressed.
        /// </summary>
        public static bool IsControlJustPressed(int index, GameControl control)
        {
            return IsControlPressed(index, control);
        }

        public static void FadeScreenOut(int time)
        {
            FadeScreenOut(time, false);
        }

        public static void FadeScreenOut(int time, bool wait)
        {
            if (wait) GameFiber.Sleep(time);
        }

        public static void FadeScreenIn(int time)
        {
            FadeScreenIn(time, false);
        }

        public static void FadeScreenIn(int time, bool wait)
        {
            if (wait) GameFiber.Sleep(time);
        }

        /// <summary>
        /// The game's own respawn steps after a resurrection; the stand-in has none to take.
        /// </summary>
        public static void HandleRespawn()
        {
        }

        public static void UnloadActivePlugin()
        {
            Host.Unload();
        }

        /// <summary>
        /// The stand-in's peds never fight, so a relationship changes nothing.
        /// </summary>
        public static void SetRelationshipBetweenRelationshipGroups(RelationshipGroup from, RelationshipGroup to, Relationship relationship)
        {
        }

        internal static void RaiseFrameRender()
        {
            FrameRender?.Invoke(null, new GraphicsEventArgs());
        }

        internal static void RemoveFrameRenderHandlers()
        {
            FrameRender = null;
        }

        internal static void EndFrame()
        {
            KeysDown.Clear();
            Buttons.Clear();
            Controls.Clear();
            DisabledControls.Clear();
        }

        /// <summary>
        /// A help text or subtitle is printed when it appears, not again while it stays shown.
        /// </summary>
        private sealed class Shown
        {
            private readonly string _kind;
            private string _text;
            private long _until;

            internal Shown(string kind)
            {
                _kind = kind;
            }

            internal void Show(string text, int time)
            {
                if (text != _text || Time > _until + FrameMs)
                    Host.Print("[" + _kind + "] " + text);
                _text = text;
                _until = Time + time;
            }
        }
    }
}

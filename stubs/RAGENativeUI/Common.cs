// Replacement of the RAGENativeUI members the plugin calls (not the real library): fonts, menu
// controls, sounds and the disabled-control query, all through the game's natives.
using Rage;
using Rage.Native;

namespace RAGENativeUI
{
    public static class Common
    {
        /// <summary>
        /// The game's text fonts.
        /// </summary>
        public enum EFont
        {
            ChaletLondon = 0,
            HouseScript = 1,
            ChaletComprimeCologne = 4,
            Pricedown = 7
        }

        public enum MenuControls
        {
            Up,
            Down,
            Left,
            Right,
            Select,
            Back
        }

        public static void PlaySound(string soundFile, string soundSet)
        {
            NativeFunction.CallByName<uint>("PLAY_SOUND_FRONTEND", -1, soundFile, soundSet, false);
        }

        public static bool IsDisabledControlPressed(int index, GameControl control)
        {
            return NativeFunction.CallByName<bool>("IS_DISABLED_CONTROL_PRESSED", index, (int)control);
        }
    }
}

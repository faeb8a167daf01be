using Rage;

namespace San_Andreas_TrashMaster.Util
{
    public static class Logger
    {
        /// <summary>
        /// Writes one line to the RAGE Plugin Hook log.
        /// </summary>
        public static void LogTrivial(string message)
        {
            Game.LogTrivial(message);
        }
    }
}

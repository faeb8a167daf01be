/*
 * Owns the single MenuPool that all of the mod's menus register with, and draws and updates that
 * pool on every rendered frame. InitializeAllMenus must run before any menu is built, because
 * menus add themselves to MenuPool.
 */
using System.Windows.Forms;
using Rage;
using RAGENativeUI;
using RAGENativeUI.Elements;
using San_Andreas_TrashMaster.Util;
using San_Andreas_TrashMaster.Garage;
using San_Andreas_TrashMaster.Routes;
using San_Andreas_TrashMaster.Enums;

namespace San_Andreas_TrashMaster.Menus
{
    public static class MenuCommon
    {
        public static MenuPool MenuPool;

        public static void InitializeAllMenus()
        {
            MenuPool = new MenuPool();
            // Menu input and drawing happen in this frame handler, so menu event handlers run
            // during frame rendering.
            Game.FrameRender += Process;
            SelectRouteMenu.Initialize();
            Logger.LogTrivial($"Menus initialized");
        }

        private static void Process(object sender, GraphicsEventArgs e)
        {
            MenuPool.ProcessMenus();
        }
    }
}

// Replacement of RAGENativeUI's menus (not the real library): a pool that processes its visible
// menus each frame, and menus that take the frontend controls and draw themselves through the
// game's natives, ten items at a time around the selected one.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rage;
using RAGENativeUI.Elements;

namespace RAGENativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);

    public delegate void IndexChangedEvent(UIMenu sender, int newIndex);

    public delegate void MenuCloseEvent(UIMenu sender);

    public class MenuPool
    {
        private readonly List<UIMenu> _menus = new List<UIMenu>();

        public void Add(UIMenu menu)
        {
            _menus.Add(menu);
        }

        /// <summary>
        /// The menus visible at the start of the frame take its input; then every visible menu is drawn.
        /// </summary>
        public void ProcessMenus()
        {
            foreach (UIMenu menu in _menus.Where(m => m.Visible).ToList())
                menu.ProcessControls();
            foreach (UIMenu menu in _menus.Where(m => m.Visible))
                menu.Draw();
        }
    }

    public class UIMenu
    {
        private const int Width = 431;
        private const int RowHeight = 38;
        private const int MaxItemsOnScreen = 10;

        private readonly string _title;
        private readonly Point _offset;
        private readonly Sprite _banner;
        private readonly Dictionary<UIMenuItem, UIMenu> _boundMenus = new Dictionary<UIMenuItem, UIMenu>();
        private readonly HashSet<Common.MenuControls> _resetKeys = new HashSet<Common.MenuControls>();
        private UIMenu _parentMenu;
        private int _index;
        private int _firstShown;

        public UIMenu(string title, string subtitle) : this(title, subtitle, new Point(0, 0), null, null)
        {
        }

        public UIMenu(string title, string subtitle, Point offset, string spriteLibrary, string spriteName)
        {
            _title = title;
            _offset = offset;
            if (spriteLibrary != null) _banner = new Sprite(spriteLibrary, spriteName, offset, new Size(Width, 107));
            Subtitle = new ResText(subtitle, new Point(offset.X + 8, offset.Y + 110), 0.35f, Color.White, Common.EFont.ChaletLondon, ResText.Alignment.Left);
        }

        public List<UIMenuItem> MenuItems { get; } = new List<UIMenuItem>();
        public ResText Subtitle { get; }
        public bool Visible { get; set; }

        public event ItemSelectEvent OnItemSelect;
        public event IndexChangedEvent OnIndexChange;
        public event MenuCloseEvent OnMenuClose;

        /// <summary>
        /// The screen as the menus see it: 1080 high, as wide as the game's aspect ratio makes it.
        /// </summary>
        public static SizeF GetScreenResolutionMantainRatio()
        {
            Size resolution = Game.Resolution;
            return new SizeF(1080f * resolution.Width / resolution.Height, 1080f);
        }

        public void AddItem(UIMenuItem item)
        {
            MenuItems.Add(item);
        }

        public void RefreshIndex()
        {
            _index = 0;
            _firstShown = 0;
        }

        /// <summary>
        /// Accepting the item opens the other menu, and going back there returns to this one.
        /// </summary>
        public void BindMenuToItem(UIMenu menuToBind, UIMenuItem itemToBindTo)
        {
            menuToBind._parentMenu = this;
            _boundMenus[itemToBindTo] = menuToBind;
        }

        /// <summary>
        /// The menu control no longer does anything in this menu.
        /// </summary>
        public void ResetKey(Common.MenuControls control)
        {
            _resetKeys.Add(control);
        }

        internal void ProcessControls()
        {
            if (MenuItems.Count == 0) return;
            UIMenuItem item = MenuItems[_index];
            // In this stub only the frontend controls drive a menu, and moving or accepting plays
            // no sound, while RAGENativeUI's menus also follow the mouse and play the frontend
            // navigation sounds.
            if (Pressed(Common.MenuControls.Up, GameControl.FrontendUp)) Select(_index - 1);
            else if (Pressed(Common.MenuControls.Down, GameControl.FrontendDown)) Select(_index + 1);
            else if (Pressed(Common.MenuControls.Left, GameControl.FrontendLeft)) (item as UIMenuListItem)?.Step(-1);
            else if (Pressed(Common.MenuControls.Right, GameControl.FrontendRight)) (item as UIMenuListItem)?.Step(1);
            else if (Pressed(Common.MenuControls.Select, GameControl.FrontendAccept))
            {
                if (_boundMenus.TryGetValue(item, out UIMenu bound))
                {
                    Visible = false;
                    bound.Visible = true;
                }
                else
                {
                    OnItemSelect?.Invoke(this, item, _index);
                }
            }
            else if (Pressed(Common.MenuControls.Back, GameControl.FrontendCancel))
            {
                Visible = false;
                if (_parentMenu != null) _parentMenu.Visible = true;
                else OnMenuClose?.Invoke(this);
            }
        }

        private bool Pressed(Common.MenuControls menuControl, GameControl control)
        {
            return !_resetKeys.Contains(menuControl) && Game.IsControlJustPressed(0, control);
        }

        /// <summary>
        /// Moves the selection, wrapping at both ends, and keeps it among the items shown.
        /// </summary>
        private void Select(int index)
        {
            _index = (index + MenuItems.Count) % MenuItems.Count;
            if (_index < _firstShown) _firstShown = _index;
            if (_index >= _firstShown + MaxItemsOnScreen) _firstShown = _index - MaxItemsOnScreen + 1;
            OnIndexChange?.Invoke(this, _index);
        }

        internal void Draw()
        {
            int x = _offset.X, y = _offset.Y;
            if (_banner != null) _banner.Draw();
            else new ResRectangle(_offset, new Size(Width, 107), Color.FromArgb(255, 0, 119, 255)).Draw();
            new ResText(_title, new Point(x + Width / 2, y + 20), 1.15f, Color.White, Common.EFont.HouseScript, ResText.Alignment.Centered).Draw();

            new ResRectangle(new Point(x, y + 107), new Size(Width, 37), Color.Black).Draw();
            Subtitle.Draw();
            if (MenuItems.Count > MaxItemsOnScreen)
                new ResText(_index + 1 + " / " + MenuItems.Count, new Point(x + Width - 8, y + 110), 0.35f, Color.White, Common.EFont.ChaletLondon, ResText.Alignment.Right).Draw();

            int row = y + 144;
            for (int i = _firstShown; i < MenuItems.Count && i < _firstShown + MaxItemsOnScreen; i++, row += RowHeight)
            {
                UIMenuItem item = MenuItems[i];
                bool selected = i == _index;
                new ResRectangle(new Point(x, row), new Size(Width, RowHeight), Color.FromArgb(160, 0, 0, 0)).Draw();
                if (selected) new Sprite("commonmenu", "gradient_nav", new Point(x, row), new Size(Width, RowHeight)).Draw();
                new ResText(item.Text, new Point(x + 8, row + 3), 0.33f, selected ? Color.Black : Color.White, Common.EFont.ChaletLondon, ResText.Alignment.Left).Draw();
                if (item.RightText != null)
                    new ResText(item.RightText, new Point(x + Width - 8, row + 3), 0.33f, selected ? Color.Black : Color.White, Common.EFont.ChaletLondon, ResText.Alignment.Right).Draw();
                if (item.RightBadge == UIMenuItem.BadgeStyle.Tick)
                    new Sprite("commonmenu", "shop_tick_icon", new Point(x + Width - 46, row - 1), new Size(40, 40)).Draw();
            }

            string description = MenuItems.Count > 0 ? MenuItems[_index].Description : null;
            if (!string.IsNullOrEmpty(description))
            {
                new ResRectangle(new Point(x, row + 4), new Size(Width, 34), Color.FromArgb(160, 0, 0, 0)).Draw();
                new ResText(description, new Point(x + 8, row + 7), 0.33f, Color.White, Common.EFont.ChaletLondon, ResText.Alignment.Left).Draw();
            }
        }
    }
}

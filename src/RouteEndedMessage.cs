/*
 * Shows an end-of-route results screen with a scaleform banner, a title and subtitle, then one row
 * per added item: a label, a right-aligned status and an optional tickbox sprite. Items are only
 * ever appended, and Draw redraws everything on each call while Visible is true. Draw also shows a
 * Continue instructional button. When the frontend accept control is just pressed, it plays a
 * sound and raises OnContinueHit through ContinueHit.
 */
using Rage;
using RAGENativeUI;
using RAGENativeUI.Elements;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace San_Andreas_TrashMaster
{
    public class RouteEndedMessage
    {
        /// <summary>
        /// None leaves the row without a box and moves the status text right; Empty gets the blank
        /// box.
        /// </summary>
        public enum TickboxState
        {
            None,
            Empty,
            Tick,
            Cross
        }

        private Scaleform _backGroundScaleform;
        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EmptyArgs OnContinueHit = () => { };

        private List<Tuple<string, string, TickboxState>> _items = new List<Tuple<string, string, TickboxState>>();
        public string SubTitle { get; set; }
        public bool Visible { get; set; }

        public RouteEndedMessage(string subTitle)
        {
            SubTitle = subTitle;
            Visible = false;

            _backGroundScaleform = new Scaleform();
            _backGroundScaleform.Load("MP_BIG_MESSAGE_FREEMODE");
            _backGroundScaleform.CallFunction("SHOW_MISSION_PASSED_MESSAGE", "", "", 100, true, 0, true);
        }

        public void AddItem(string label, string status, TickboxState state)
        {
            _items.Add(new Tuple<string, string, TickboxState>(label, status, state));
        }


        public void Draw()
        {
            if (!Visible)
                return;

            var screen = UIMenu.GetScreenResolutionMantainRatio();
            int middle = Convert.ToInt32(screen.Width / 2);

            _backGroundScaleform.CallFunction("SHOW_MISSION_PASSED_MESSAGE", "", "", 100, true, 0, true);
            // The background grows with the item count: with three items its size is the screen
            // width by 235 + 3 * 325 = 1210.
            _backGroundScaleform.Render2DScreenSpace(new PointF(-180, -655), new PointF(screen.Width, 235 + _items.Count * 325));

            new ResText("route completed", new Point(middle, 100),
                2.5f, Color.FromArgb(236, 198, 172, 70), Common.EFont.Pricedown, ResText.Alignment.Centered).Draw();
            new ResText(SubTitle, new Point(middle, 230), 0.5f, Color.White, Common.EFont.ChaletLondon, ResText.Alignment.Centered).Draw();

            new ResRectangle(new Point(middle - 300, 290), new Size(600, 2), Color.White).Draw();

            // Rows are 40 apart starting at y 300, so three items sit at 300, 340 and 380, and the
            // closing line below lands at 420.
            for (int i = 0; i < _items.Count; i++)
            {
                new ResText(_items[i].Item1, new Point(middle - 230, 300 + 40 * i),
                    0.35f, Color.White, Common.EFont.ChaletLondon, ResText.Alignment.Left).Draw();

                // Right-aligned at middle + 230, the status ends where the box sprite begins;
                // without a box it reaches middle + 265.
                new ResText(_items[i].Item2, new Point(_items[i].Item3 == TickboxState.None ? middle + 265 : middle + 230, 300 + 40 * i),
                    0.35f, Color.White, Common.EFont.ChaletLondon, ResText.Alignment.Right).Draw();

                if (_items[i].Item3 != TickboxState.None)
                {
                    string textureName = "shop_box_blank";
                    switch (_items[i].Item3)
                    {
                        case TickboxState.Tick:
                            textureName = "shop_box_tick";
                            break;
                        case TickboxState.Cross:
                            textureName = "shop_box_cross";
                            break;
                    }
                    // The sprite's top is 10 above its row's text y.
                    new Sprite("commonmenu", textureName, new Point(middle + 230, 290 + 40 * i), new Size(48, 48)).Draw();
                }
            }

            new ResRectangle(new Point(middle - 300, 300 + 40 * _items.Count), new Size(600, 2), Color.White).Draw();

            // draw the scaleform instructional buttons
            var s = new Scaleform(0);
            // A new instructional-buttons scaleform is loaded and filled on every Draw call. Slot
            // 0 pairs a button string returned by a native called by hash with the label Continue.
            s.Load("instructional_buttons");
            s.CallFunction("CLEAR_ALL");
            s.CallFunction("TOGGLE_MOUSE_BUTTONS", 0);
            s.CallFunction("CREATE_CONTAINER");
            s.CallFunction("SET_DATA_SLOT", 0, Rage.Native.NativeFunction.CallByHash<string>(0x0499D7B09FC9B407, 2, 201, 0), "Continue");
            s.CallFunction("DRAW_INSTRUCTIONAL_BUTTONS", -1);
            s.Render2D();

            // Visible is not changed here, so the screen keeps drawing until something sets it
            // false.
            if (Game.IsControlJustPressed(0, GameControl.FrontendAccept))
            {
                Common.PlaySound("SELECT", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                ContinueHit();
            }
        }

        protected virtual void ContinueHit()
        {
            OnContinueHit();
        }
    }
}

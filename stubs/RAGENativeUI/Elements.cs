// Replacement of the RAGENativeUI elements the plugin calls (not the real library): menu items,
// texts, rectangles, sprites and scaleform movies, drawn through the game's natives. Positions and
// sizes are in the 1080-high screen of UIMenu.GetScreenResolutionMantainRatio.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rage.Native;

namespace RAGENativeUI.Elements
{
    public class UIMenuItem
    {
        public enum BadgeStyle
        {
            None,
            Tick
        }

        public UIMenuItem(string text) : this(text, "")
        {
        }

        public UIMenuItem(string text, string description)
        {
            Text = text;
            Description = description;
        }

        public string Text { get; set; }
        public string Description { get; set; }
        internal BadgeStyle RightBadge { get; private set; }

        public void SetRightBadge(BadgeStyle badge)
        {
            RightBadge = badge;
        }

        /// <summary>
        /// What the item shows at its right end, if anything.
        /// </summary>
        internal virtual string RightText
        {
            get { return null; }
        }
    }

    /// <summary>
    /// An item that steps through a list of values with left and right.
    /// </summary>
    public class UIMenuListItem : UIMenuItem
    {
        private readonly List<dynamic> _items;

        public UIMenuListItem(string text, List<dynamic> items, int index) : base(text)
        {
            _items = items;
            Index = index;
        }

        public int Index { get; set; }

        public dynamic IndexToItem(int index)
        {
            return _items[index];
        }

        internal void Step(int by)
        {
            if (_items.Count > 0) Index = (Index + by + _items.Count) % _items.Count;
        }

        internal override string RightText
        {
            get { return _items.Count > 0 ? "< " + (object)_items[Index] + " >" : null; }
        }
    }

    public class ResText
    {
        public enum Alignment
        {
            Left,
            Centered,
            Right
        }

        private readonly Point _position;
        private readonly float _scale;
        private readonly Common.EFont _font;
        private readonly Alignment _alignment;

        public ResText(string caption, Point position, float scale, Color color, Common.EFont font, Alignment justify)
        {
            Caption = caption;
            _position = position;
            _scale = scale;
            Color = color;
            _font = font;
            _alignment = justify;
        }

        public string Caption { get; set; }
        public Color Color { get; set; }

        public void Draw()
        {
            SizeF screen = UIMenu.GetScreenResolutionMantainRatio();
            float x = _position.X / screen.Width;
            NativeFunction.CallByName<uint>("SET_TEXT_FONT", (int)_font);
            NativeFunction.CallByName<uint>("SET_TEXT_SCALE", 1.0f, _scale);
            NativeFunction.CallByName<uint>("SET_TEXT_COLOUR", (int)Color.R, (int)Color.G, (int)Color.B, (int)Color.A);
            // The game's justification: 0 centre, 1 left, 2 right (up to the wrap's right edge).
            NativeFunction.CallByName<uint>("SET_TEXT_JUSTIFICATION", _alignment == Alignment.Centered ? 0 : _alignment == Alignment.Left ? 1 : 2);
            if (_alignment == Alignment.Right) NativeFunction.CallByName<uint>("SET_TEXT_WRAP", 0f, x);
            NativeFunction.CallByName<uint>("BEGIN_TEXT_COMMAND_DISPLAY_TEXT", "STRING");
            NativeFunction.CallByName<uint>("ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME", Caption);
            NativeFunction.CallByName<uint>("END_TEXT_COMMAND_DISPLAY_TEXT", x, _position.Y / screen.Height, 0);
        }
    }

    public class ResRectangle
    {
        private readonly Point _position;
        private readonly Size _size;
        private readonly Color _color;

        public ResRectangle(Point position, Size size, Color color)
        {
            _position = position;
            _size = size;
            _color = color;
        }

        public void Draw()
        {
            SizeF screen = UIMenu.GetScreenResolutionMantainRatio();
            NativeFunction.CallByName<uint>("DRAW_RECT", (_position.X + _size.Width / 2f) / screen.Width, (_position.Y + _size.Height / 2f) / screen.Height,
                _size.Width / screen.Width, _size.Height / screen.Height, (int)_color.R, (int)_color.G, (int)_color.B, (int)_color.A);
        }
    }

    public class Sprite
    {
        private readonly string _textureDictionary;
        private readonly string _textureName;
        private readonly Point _position;
        private readonly Size _size;

        public Sprite(string textureDictionary, string textureName, Point position, Size size)
        {
            _textureDictionary = textureDictionary;
            _textureName = textureName;
            _position = position;
            _size = size;
        }

        public void Draw()
        {
            SizeF screen = UIMenu.GetScreenResolutionMantainRatio();
            NativeFunction.CallByName<uint>("DRAW_SPRITE", _textureDictionary, _textureName, (_position.X + _size.Width / 2f) / screen.Width,
                (_position.Y + _size.Height / 2f) / screen.Height, _size.Width / screen.Width, _size.Height / screen.Height, 0f, 255, 255, 255, 255);
        }
    }

    public class Scaleform
    {
        private int _handle;

        public Scaleform()
        {
        }

        public Scaleform(int handle)
        {
            _handle = handle;
        }

        public void Load(string scaleformId)
        {
            _handle = NativeFunction.CallByName<int>("REQUEST_SCALEFORM_MOVIE", scaleformId);
        }

        /// <summary>
        /// Calls a method of the movie, pushing each argument by its type.
        /// </summary>
        public void CallFunction(string function, params object[] arguments)
        {
            NativeFunction.CallByName<uint>("BEGIN_SCALEFORM_MOVIE_METHOD", _handle, function);
            // Each argument that is not an int, float, double or bool is pushed as a string here,
            // whereas RAGENativeUI's Scaleform throws an ArgumentException for an argument type it
            // does not know.
            foreach (object argument in arguments)
            {
                if (argument is int)
                    NativeFunction.CallByName<uint>("SCALEFORM_MOVIE_METHOD_ADD_PARAM_INT", argument);
                else if (argument is float || argument is double)
                    NativeFunction.CallByName<uint>("SCALEFORM_MOVIE_METHOD_ADD_PARAM_FLOAT", Convert.ToSingle(argument));
                else if (argument is bool)
                    NativeFunction.CallByName<uint>("SCALEFORM_MOVIE_METHOD_ADD_PARAM_BOOL", argument);
                else
                    NativeFunction.CallByName<uint>("SCALEFORM_MOVIE_METHOD_ADD_PARAM_TEXTURE_NAME_STRING", Convert.ToString(argument));
            }
            NativeFunction.CallByName<uint>("END_SCALEFORM_MOVIE_METHOD");
        }

        public void Render2D()
        {
            NativeFunction.CallByName<uint>("DRAW_SCALEFORM_MOVIE_FULLSCREEN", _handle, 255, 255, 255, 255, 0);
        }

        public void Render2DScreenSpace(PointF location, PointF size)
        {
            SizeF screen = UIMenu.GetScreenResolutionMantainRatio();
            NativeFunction.CallByName<uint>("DRAW_SCALEFORM_MOVIE", _handle, (location.X + size.X / 2f) / screen.Width, (location.Y + size.Y / 2f) / screen.Height,
                size.X / screen.Width, size.Y / screen.Height, 255, 255, 255, 255, 0);
        }
    }
}

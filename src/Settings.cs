/*
 * Holds user settings: key and controller bindings, driving and autosave values, and the stats
 * panel colors. The colors are stored as ARGB component fields, which XmlSerializer keeps, and are
 * turned into Color on demand.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using Rage;
using San_Andreas_TrashMaster.Util;

namespace San_Andreas_TrashMaster
{
    public class Settings
    {
        public KeyboardControls Keyboard;
        public ControllerControls Controller;

        public int DriverPedDrivingStyle;
        /// <summary>
        /// Seconds between autosaves; SaveFunct multiplies it by 1000 for the fiber sleep.
        /// </summary>
        public int AutoSaveWaitTime;
        public bool ShowCinematics;

        public ColorValues StatsTitleColor;
        /// <summary>
        /// Excluded from XML so only the component fields are stored; each read builds a fresh
        /// Color.
        /// </summary>
        [XmlIgnore]
        public Color TitleColor { get { return StatsTitleColor.ToColor(); } }
        public ColorValues StatsTitleBackgroundColor;
        [XmlIgnore]
        public Color TitleBackgroundColor { get { return StatsTitleBackgroundColor.ToColor(); } }

        public ColorValues StatsTextColor;
        [XmlIgnore]
        public Color TextColor { get { return StatsTextColor.ToColor(); } }
        public ColorValues StatsTextBackgroundColor;
        [XmlIgnore]
        public Color TextBackgroundColor { get { return StatsTextBackgroundColor.ToColor(); } }
    }

    public class ColorValues
    {
        public int Alpha;
        public int Red;
        public int Green;
        public int Blue;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances when reading.
        /// </summary>
        public ColorValues() { }

        public ColorValues(int a, int r, int g, int b)
        {
            Alpha = a;
            Red = r;
            Green = g;
            Blue = b;
        }

        /// <summary>
        /// Alpha comes from a, and the color's own alpha is dropped.
        /// </summary>
        public ColorValues(int a, Color color)
        {
            Alpha = a;
            Red = color.R;
            Green = color.G;
            Blue = color.B;
        }

        public ColorValues(Color color)
        {
            Alpha = color.A;
            Red = color.R;
            Green = color.G;
            Blue = color.B;
        }

        public Color ToColor()
        {
            // Color.FromArgb throws ArgumentException if any component lies outside 0 to 255.
            return Color.FromArgb(Alpha, Red, Green, Blue);
        }
    }

    public class KeyboardControls
    {
        public Keys InteractionKey;

        public Keys OpenTruckBackKey;

        public Keys ShowStatsKey;
        public Keys OpenCreatorKey;
        public Keys UnStuckTruckKey;
    }

    public class ControllerControls
    {
        public ControllerButtons InteractionButton;

        public ControllerButtons OpenTruckBackButton;

        public ControllerButtons ShowStatsButton;
    }
}

/*
 * Provides a palette of named colors packed as 0xRRGGBB integers. DisplayColor pairs a packed
 * value with a name and converts between that form and a WPF Color. ColorHueComparer orders colors
 * by HSL. DisplayColorCollection is a lazily created single instance: on first access it reads
 * every public property of System.Windows.Media.Colors by reflection and sorts the colors with
 * that comparer. It then serves indexed, enumerated or random picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model.Interfaces;

namespace VelriTro.Engine.Shared
{
    public class DisplayColor
    {
        private readonly int              _intColor;
        private readonly string           _strName;

        public DisplayColor(int intColor, string name)
        {
            _intColor = intColor;
            _strName = name;
        }

        public int ColorValue
        {
            get { return _intColor; }
        }

        public string Name
        {
            get { return _strName; }
        }

        public static Color IntToColor(int? intColor)
        {
            // Red comes from bits 16-23, green from bits 8-15 and blue from bits 0-7; example:
            // 0xFF8000 gives R=255, G=128, B=0. A null value gives Transparent.
            if (intColor.HasValue)
                return Color.FromRgb((byte)((intColor >> 16) & 0xFF), (byte)((intColor >> 8) & 0xFF), (byte)(intColor & 0xFF));
            else
                return Colors.Transparent;
        }

        public static int ColorToInt(Color color)
        {
            // Packs RGB only and drops alpha, so a Color converted to int and back through
            // IntToColor comes out opaque.
            return ((color.R << 16) | (color.G << 8) | (color.B));
        }
    }


    public class ColorHueComparer : IComparer<DisplayColor>
    {
        public int Compare(DisplayColor x, DisplayColor y)
        {
            int intDiff;
            HSL clrLeft = new HSL((byte)((x.ColorValue >> 16) & 0xFF), (byte)((x.ColorValue >> 8) & 0xFF), (byte)(x.ColorValue & 0xFF));
            HSL clrRight = new HSL((byte)((y.ColorValue >> 16) & 0xFF), (byte)((y.ColorValue >> 8) & 0xFF), (byte)(y.ColorValue & 0xFF));

            // Hue decides first, then saturation, then luminance; Diff reduces each double
            // difference to -1, 0 or 1 for IComparer.
            intDiff = Diff(clrLeft.Hue - clrRight.Hue);
            if (intDiff == 0)
                intDiff = Diff(clrLeft.Saturation - clrRight.Saturation);
            if (intDiff == 0)
                intDiff = Diff(clrLeft.Luminance - clrRight.Luminance);

            return intDiff;
        }

        private int Diff(double dblValue)
        {
            if (dblValue < 0)
                return -1;

            if (dblValue > 0)
                return 1;

            return 0;
        }
    }

    public class DisplayColorCollection : IEnumerable<DisplayColor>
    {
        private List<DisplayColor> _lstColors;
        private static DisplayColorCollection s_colorCollection;
        private readonly Random _randomColor = new Random();

        private DisplayColorCollection()
        {}

        public static DisplayColorCollection Instance
        {
            get
            {
                if (s_colorCollection == null)
                    s_colorCollection = new DisplayColorCollection();

                return s_colorCollection;
            }
        }

        public DisplayColor this[int intIndex]
        {
            get
            {
                // Every public accessor calls UpdateList first, because the list is built only on
                // first use.
                UpdateList();

                return _lstColors[intIndex];
            }
        }

        public int Count
        {
            get
            {
                UpdateList();

                return _lstColors.Count;
            }
        }

        public IEnumerator<DisplayColor> GetEnumerator()
        {
            UpdateList();

            return _lstColors.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            UpdateList();

            return _lstColors.GetEnumerator();
        }

        public DisplayColor GetRandom()
        {
            UpdateList();

            // A uniform pick over the full palette using the instance's single Random.
            return _lstColors[_randomColor.Next(_lstColors.Count)];

        }

        public int GetRandomColor()
        {
            return GetRandom().ColorValue;
        }

        private void UpdateList()
        {
            if (_lstColors != null)
                return;

            _lstColors = new List<DisplayColor>();

            // Each public static property of Colors yields a named Color, and the property name
            // becomes the DisplayColor name. The list ends sorted by hue, saturation and
            // luminance, which fixes the order seen through the indexer and enumeration.
            foreach (PropertyInfo pi in typeof(System.Windows.Media.Colors).GetProperties())
            {
                Color clr = (System.Windows.Media.Color)pi.GetValue(null, null);
                _lstColors.Add(new DisplayColor(DisplayColor.ColorToInt(clr), pi.Name));
                _lstColors.Sort(new ColorHueComparer());
            }
        }
    }
}

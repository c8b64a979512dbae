using System;
using System.Collections.Generic;
using System.Drawing;

namespace FenreLor.Themes
{
    /// <summary>
    /// Colour table of the built-in theme: style name, then key (BackColor, BorderColor, ForeColor
    /// and their .Press and .Disabled forms), then colour. The table is filled once and only read
    /// afterwards, so lookups from any thread need no lock.
    /// </summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<string, Dictionary<string, Color>> styles = new Dictionary<string, Dictionary<string, Color>>
        {
            { "Button", new Dictionary<string, Color>
                {
                    { "BackColor", Color.FromArgb(0, 122, 204) },
                    { "BackColor.Press", Color.FromArgb(0, 84, 153) },
                    { "BackColor.Disabled", Color.FromArgb(204, 204, 204) },
                    { "BorderColor", Color.FromArgb(0, 84, 153) },
                    { "BorderColor.Press", Color.FromArgb(0, 51, 102) },
                    { "BorderColor.Disabled", Color.FromArgb(170, 170, 170) },
                    { "ForeColor", Color.White },
                    { "ForeColor.Press", Color.White },
                    { "ForeColor.Disabled", Color.FromArgb(128, 128, 128) },
                }
            },
            { "Content", new Dictionary<string, Color>
                {
                    { "BackColor", Color.FromArgb(245, 245, 245) },
                    { "BorderColor", Color.FromArgb(190, 190, 190) },
                    { "ForeColor", Color.FromArgb(51, 51, 51) },
                }
            },
            { "Header", new Dictionary<string, Color>
                {
                    { "BackColor", Color.FromArgb(51, 51, 51) },
                    { "ForeColor", Color.White },
                }
            },
            { "Panel", new Dictionary<string, Color>
                {
                    { "BackColor", Color.White },
                    { "BorderColor", Color.FromArgb(190, 190, 190) },
                    { "ForeColor", Color.FromArgb(51, 51, 51) },
                }
            },
            { "ScrollBar", new Dictionary<string, Color>
                {
                    { "BackColor", Color.FromArgb(234, 234, 234) },
                    { "ForeColor", Color.FromArgb(153, 153, 153) },
                    { "ForeColor.Press", Color.FromArgb(85, 85, 85) },
                }
            },
        };

        /// <summary>
        /// Colour of key in the named style; defaultColor when the style is null, empty or unknown,
        /// or has no such key.
        /// </summary>
        public static Color GetColor(string key, string style, Color defaultColor)
        {
            Dictionary<string, Color> colors;
            Color color;
            if (!String.IsNullOrEmpty(style) && styles.TryGetValue(style, out colors) && colors.TryGetValue(key, out color))
                return color;
            return defaultColor;
        }
    }
}

namespace FenreLor.Drawing
{
    using System.Drawing;

    /// <summary>
    /// Fonts the controls draw their text with.
    /// </summary>
    public static class MetroFonts
    {
        private static readonly Font defaultFont = new Font(SystemFonts.DefaultFont.FontFamily, 9f, FontStyle.Regular);

        /// <summary>
        /// The given font, or one shared default UI font when it is null; never null.
        /// </summary>
        public static Font Control(Font font)
        {
            return font ?? defaultFont;
        }
    }
}

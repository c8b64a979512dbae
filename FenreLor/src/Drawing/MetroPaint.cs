namespace FenreLor.Drawing
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Text drawing helpers shared by the controls.
    /// </summary>
    public static class MetroPaint
    {
        /// <summary>
        /// TextRenderer flags for a ContentAlignment. With wrapToLine the text breaks at words;
        /// otherwise it stays on one line and ends with an ellipsis when it does not fit.
        /// </summary>
        public static TextFormatFlags GetTextFormatFlags(ContentAlignment textAlign, bool wrapToLine = false)
        {
            TextFormatFlags flags = TextFormatFlags.NoPrefix | (wrapToLine ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            switch (textAlign)
            {
                case ContentAlignment.TopLeft: return flags | TextFormatFlags.Top | TextFormatFlags.Left;
                case ContentAlignment.TopCenter: return flags | TextFormatFlags.Top | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.TopRight: return flags | TextFormatFlags.Top | TextFormatFlags.Right;
                case ContentAlignment.MiddleLeft: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Left;
                case ContentAlignment.MiddleRight: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Right;
                case ContentAlignment.BottomLeft: return flags | TextFormatFlags.Bottom | TextFormatFlags.Left;
                case ContentAlignment.BottomCenter: return flags | TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                case ContentAlignment.BottomRight: return flags | TextFormatFlags.Bottom | TextFormatFlags.Right;
                default: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
            }
        }
    }
}

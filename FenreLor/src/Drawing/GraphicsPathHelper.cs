/*
 * Builds a closed outline of a rectangle with rounded corners, clockwise from the top-left corner.
 * Each side, and the corner arcs tied to the top and bottom sides, is added only when the matching
 * border width is positive. When no border is given, every side and arc is added.
 */
namespace FenreLor.Drawing
{
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public static class GraphicsPathHelper
    {
        /// <summary>
        /// Create a round rect
        /// </summary>
        /// <param name="rect">The rectangle</param>
        /// <param name="radius">The radius</param>
        /// <param name="border">The border size</param>
        /// <returns>The graphics path</returns>
        public static GraphicsPath CreateRoundPath(Rectangle rect, int radius, Padding? border = null)
        {
            GraphicsPath path = new GraphicsPath();

            // d is the corner diameter; each arc uses a d×d box, and straight sides start and stop
            // d in from each corner.
            int d = radius * 2;
            // An empty rectangle yields an empty path, not null.
            if (rect.Width == 0 || rect.Height == 0)
            {
                return path;
            }

            // A null border counts as 1 on every side. A missing piece leaves a gap that
            // GraphicsPath bridges with a straight line, because every segment belongs to one
            // figure.
            if (d > 0 && (border == null ? 1 : border.Value.Top) > 0)
            {
                path.AddArc(rect.Left, rect.Top, d, d, 180, 90);
            }
            if ((border == null ? 1 : border.Value.Top) > 0)
            {
               path.AddLine(new Point(rect.Left + d, rect.Top), new Point(rect.Right - d, rect.Top));
            }
            if (d > 0 && (border == null ? 1 : border.Value.Top) > 0)
            {
               path.AddArc(rect.Right - d, rect.Top, d, d, -90, 90);
            }
            if ((border == null ? 1 : border.Value.Right) > 0)
            {
                path.AddLine(new Point(rect.Right, rect.Top + d), new Point(rect.Right, rect.Bottom - d));
                
            }
            if (d > 0 && (border == null ? 1 : border.Value.Bottom) > 0)
            {
                path.AddArc(rect.Right - d, rect.Bottom - d, d, d, 0, 90);
            }
            if ((border == null ? 1 : border.Value.Bottom) > 0)
            {
                path.AddLine(new Point(rect.Right - d, rect.Bottom), new Point(rect.Left + d, rect.Bottom));
               
            }
            if (d > 0 && (border == null ? 1 : border.Value.Bottom) > 0)
            {
                path.AddArc(rect.Left, rect.Bottom - d, d, d, 90, 90);
            }
            if ((border == null ? 1 : border.Value.Left) > 0)
            {
                path.AddLine(new Point(rect.Left, rect.Bottom - d), new Point(rect.Left, rect.Top + d));
            } 
                       
            // Closing joins the end of the left side back to the first point added.
            path.CloseFigure();

            return path;
        }
    }
}

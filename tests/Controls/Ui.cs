using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests.Controls
{
    /// <summary>Raises a control's protected input and paint methods, as its window would.</summary>
    internal static class Ui
    {
        public static void Raise(Control c, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        public static MouseEventArgs Left(int x, int y, int delta = 0)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, delta);
        }

        /// <summary>Paints background and foreground into a bitmap of the control's size, with the given clip rectangle.</summary>
        public static Bitmap Paint(Control c, Rectangle? clip = null)
        {
            var bmp = new Bitmap(c.Width, c.Height);
            using (var g = Graphics.FromImage(bmp))
            {
                var e = new PaintEventArgs(g, clip ?? new Rectangle(Point.Empty, c.Size));
                Raise(c, "OnPaintBackground", e);
                Raise(c, "OnPaint", e);
            }
            return bmp;
        }

        public static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}

/*
 * Builds a WinForms window holding the FenreLor controls, then drives them without a user. Once
 * the form is shown, a 400 ms timer's first tick fires simulated clicks, key presses, a
 * data-binding change and a scroll-thumb drag, printing positions and values. The sixth tick
 * closes the form. Input is simulated by invoking Control's protected On* handlers through
 * reflection, so the controls react as if the window had delivered the events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenreLor.CanvasControls;
using FenreLor.Controls;
using FenreLor.Layouts;

namespace Examples
{
    /// <summary>004: a form with each control; simulated clicks and a thumb drag, then it closes itself.</summary>
    public static class ControlsExample
    {
        /// <summary>
        /// Bound to v2's Text. The setter raises PropertyChanged on every assignment, which lets
        /// the Binding refresh v2 when Name changes to Banana.
        /// </summary>
        public class Item : INotifyPropertyChanged
        {
            private string name;
            public string Name { get { return name; } set { name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name")); } }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        // Raises a protected Control.On* method, as the window's input would.
        private static void Raise(Control c, string method, EventArgs e)
        {
            // The name must match exactly one non-public instance method on Control, or GetMethod
            // returns null or throws; the event args are the only argument.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        private static MouseEventArgs Left(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        private static void Click(Control c, int x, int y)
        {
            // Down then up at the same point with no move between; no MouseClick is raised
            // directly, so any click comes from the control's own down/up handling.
            Raise(c, "OnMouseDown", Left(x, y));
            Raise(c, "OnMouseUp", Left(x, y));
        }

        /// <summary>
        /// Formats a point as "(x,y)", e.g. (10,70); Sz formats a size as "150x40".
        /// </summary>
        private static string Pt(Point p) { return "(" + p.X + "," + p.Y + ")"; }

        private static string Sz(Size s) { return s.Width + "x" + s.Height; }

        public static void Run()
        {
            // A manual start position with Location Empty places the window at the screen's
            // top-left corner.
            var form = new Form { Text = "controls", ClientSize = new Size(900, 600), StartPosition = FormStartPosition.Manual, Location = Point.Empty };

            // The buttons inside start at y 50, below the 40-pixel header.
            var uc = new MetroUserControl { Location = new Point(10, 10), Size = new Size(280, 200), HeaderHeight = 40, Border = new Padding(1) };
            var icon = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(icon)) g.Clear(Color.Orange);
            var pay = new MetroButton { Text = "Pay 12.50", Location = new Point(20, 50), Size = new Size(120, 35), Border = new Padding(1) };
            // Kept in a variable so tick 1 can hold it down.
            var pressed = new MetroButton { Text = "Pressed", Location = new Point(20, 140), Size = new Size(120, 35) };
            uc.Controls.Add(pay);
            uc.Controls.Add(new MetroButton { Text = "Rounded", Location = new Point(150, 50), Size = new Size(120, 35), Radius = 8, BaseStyle = "Content" });
            uc.Controls.Add(new MetroButton { Text = "Disabled", Location = new Point(20, 95), Size = new Size(120, 35), Enabled = false });
            uc.Controls.Add(new MetroButton { Text = "Icon", Location = new Point(150, 95), Size = new Size(120, 35), Icon = icon, IconRectangle = new Rectangle(0, 0, 16, 16), IconAlign = ContentAlignment.MiddleLeft, Padding = new Padding(6, 0, 0, 0) });
            uc.Controls.Add(pressed);
            form.Controls.Add(uc);

            var scan = new NextStepButton { Text = "1. Scan", Location = new Point(10, 220), Size = new Size(140, 40) };
            form.Controls.Add(scan);
            form.Controls.Add(new NextStepButton { Text = "2. Done", Location = new Point(155, 220), Size = new Size(135, 40), IsLast = true });

            // Twenty labels at y = 5 + i × 25 reach 480 + 20 = 500 pixels, more than the 200-pixel
            // panel, so the content needs vertical scrolling.
            var sp = new MetroScrollablePanel { Location = new Point(10, 270), Size = new Size(280, 200), VerticalScrollbar = true, AutoScrollbar = true, VerticalScrollbarSize = 12 };
            for (int i = 0; i < 20; i++)
                sp.InnerPanel.Controls.Add(new Label { Text = "Line " + i, Location = new Point(5, 5 + i * 25), Size = new Size(200, 20) });
            form.Controls.Add(sp);
            // First throws if the panel has no vertical MetroScrollBar; this bar is dragged on
            // tick 1.
            var bar = sp.Controls.OfType<MetroScrollBar>().First(b => b.Orientation == MetroScrollOrientation.Vertical);

            var vc = new VirtualControlContainer { Location = new Point(310, 10), Size = new Size(570, 250), Border = new Padding(1) };
            form.Controls.Add(vc);
            var v1 = new VirtualControl { Name = "v1", Text = "Virtual button", Style = "Button", ClientRectangle = new Rectangle(10, 10, 150, 40), Border = new Padding(1), TextAlign = ContentAlignment.MiddleCenter, Anchor = AnchorStyles.Top | AnchorStyles.Left };
            vc.VirtualControls.Add(v1);
            var item = new Item { Name = "Apple" };
            // 410 + 150 = 560 leaves 10 pixels to the container's 570-pixel right edge, the same
            // gap v1 has on the left; the right anchor keeps that gap on resize.
            var v2 = new VirtualControl { Name = "v2", Style = "Button", ClientRectangle = new Rectangle(410, 10, 150, 40), Radius = 6, TextAlign = ContentAlignment.MiddleCenter, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            v2.DataBindings.Add(new Binding("Text", item, "Name"));
            vc.VirtualControls.Add(v2);
            // DesignWidthRate 300 and DesignHeightRate 100 equal the sums of the three 100-wide
            // columns and the two 50-high rows.
            var grid = new VirtualControlGridLayout { DesignWidthRate = 300, DesignHeightRate = 100 };
            for (int c = 0; c < 3; c++) grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 100, AutoWidth = true });
            for (int r = 0; r < 2; r++) grid.RowDefinitions.Add(new RowDefinition { Height = 50, AutoHeight = true });
            var parent = new VirtualControl { Name = "grid", Style = "Content", ClientRectangle = new Rectangle(10, 70, 550, 170), LayoutEngine = grid, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom };
            vc.VirtualControls.Add(parent);
            EventHandler clicked = (s, e) => Console.WriteLine("VirtualControl " + ((VirtualControl)s).Name + " Click");
            v1.Click += clicked;
            parent.Click += clicked;
            for (int r = 0; r < 2; r++)
                for (int c = 0; c < 3; c++)
                {
                    // Cells get no ClientRectangle; their placement comes from the grid layout
                    // through the RowIndex and ColumnIndex layout data.
                    var cell = new VirtualControl { Name = "cell" + r + c, Text = "Cell " + r + "," + c, Style = "Button", Border = new Padding(1), TextAlign = ContentAlignment.MiddleCenter };
                    cell.LayoutDatas["RowIndex"] = r;
                    cell.LayoutDatas["ColumnIndex"] = c;
                    cell.Click += clicked;
                    parent.VirtualControls.Add(cell);
                }

            var mp = new MetroPanel { Location = new Point(310, 280), Size = new Size(570, 180), Border = new Padding(1), Padding = new Padding(5) };
            mp.SetLayoutEngine(new FlowLayout { DefaultCellSize = new Size(100, 40), DefaultCellMargin = new Padding(5), Expanded = false });
            for (int i = 0; i < 9; i++) mp.Controls.Add(new MetroButton { Text = "Flow " + i, Border = new Padding(1) });
            form.Controls.Add(mp);

            // Only Button-typed controls directly on the form or in uc get the printing handler;
            // the flow buttons inside mp are not enumerated.
            foreach (var b in form.Controls.OfType<Control>().Concat(uc.Controls.OfType<Control>()).OfType<Button>())
                b.Click += (s, e) => Console.WriteLine(s.GetType().Name + " \"" + ((Control)s).Text + "\" Click");

            // A WinForms Timer ticks on the UI thread, so the handler can touch the controls
            // directly. Tick 6 comes five intervals, 2 s, after tick 1.
            var timer = new Timer { Interval = 400 };
            int tick = 0;
            timer.Tick += (s, e) =>
            {
                tick++;
                if (tick == 1)
                {
                    pay.PerformClick();
                    Raise(pressed, "OnMouseEnter", EventArgs.Empty);
                    // No OnMouseUp follows, so the button stays held down for the rest of the run.
                    Raise(pressed, "OnMouseDown", Left(10, 10));
                    Console.WriteLine("MetroButton \"Pressed\" held down");
                    // Space down then up on the step button, the keyboard form of a press.
                    Raise(scan, "OnKeyDown", new KeyEventArgs(Keys.Space));
                    Raise(scan, "OnKeyUp", new KeyEventArgs(Keys.Space));
                    Console.WriteLine("grid parent at " + Pt(parent.Location) + ", cells at " + string.Join(" ", parent.VirtualControls.Select(v => Pt(v.ClientRectangleInContainer.Location))) + ", each " + Sz(parent.VirtualControls.First().Size));
                    Console.WriteLine("flow cells at " + string.Join(" ", mp.Controls.OfType<Control>().Select(c => Pt(c.Location))) + ", each " + Sz(mp.Controls[0].Size));
                    // (85, 30) lies inside v1's rectangle (10..160, 10..50), so v1's Click handler
                    // should print.
                    Click(vc, 85, 30);
                    // (390, 220) lies inside the grid parent's rectangle (10..560, 70..240). Which
                    // cell is hit, if any, depends on where the grid layout placed the cells.
                    Click(vc, 20 + 370, 80 + 140);
                    Console.WriteLine("v2.Text = " + v2.Text);
                    // Changing the bound source should update v2.Text through PropertyChanged; the
                    // two lines print the value before and after.
                    item.Name = "Banana";
                    Console.WriteLine("after PropertyChanged v2.Text = " + v2.Text);
                    // Press at y 5, move 100 pixels down to y 105, release: a thumb drag on the
                    // vertical bar.
                    Raise(bar, "OnMouseDown", Left(5, 5));
                    Raise(bar, "OnMouseMove", Left(5, 105));
                    Raise(bar, "OnMouseUp", Left(5, 105));
                    Console.WriteLine("scroll bar dragged: Value " + bar.Value + " of " + bar.Minimum + ".." + bar.Maximum + " (LargeChange " + bar.LargeChange + "), content at y " + sp.InnerPanel.AutoScrollPosition.Y);
                }
                if (tick == 6)
                {
                    // Printed again 2 s later, so the output shows whether Value or the content
                    // position moved after the drag.
                    Console.WriteLine("after 2 s: Value " + bar.Value + ", content at y " + sp.InnerPanel.AutoScrollPosition.Y);
                    form.Close();
                }
            };
            // Starting on Shown lets the window be created and laid out before any simulated
            // input.
            form.Shown += (s, e) => timer.Start();
            // Blocks until form.Close on tick 6 ends the message loop; only then is the timer
            // disposed.
            Application.Run(form);
            timer.Dispose();
        }
    }
}

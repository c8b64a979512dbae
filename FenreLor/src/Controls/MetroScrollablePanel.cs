/*
 * Wraps an inner MetroPanel, which has AutoScroll on, with two MetroScrollBar overlays and keeps
 * the two in step. SetScrollbars sizes the inner panel to leave room for each visible bar, then
 * copies the inner panel's content size and scroll position into the bars. A bar's Scroll event
 * pushes its value back into the inner panel's AutoScrollPosition and sets the shared scrolled
 * flag, which the next inner layout reads and clears. A timer calls SetScrollbars on every tick,
 * and on its first tick hooks the inner panel's SizeChanged and Layout events.
 */
namespace FenreLor.Controls
{
    using System.Windows.Forms;
    using System.Drawing;
    using System;
    using System.ComponentModel;
 using System.Windows.Forms.Layout;

    public class MetroScrollablePanel : MetroPanel
    {
        /// <summary>
        /// Setting the style also restyles the inner panel so its background matches; the getter
        /// returns only this panel's own value.
        /// </summary>
        public override string Style
        {
            get
            {
                return (base.Style);
            }
            set
            {
                base.Style = value;
                innerPanel.Style = value;
            }
        }

        /// <summary>
        /// Created in the constructor at 400 ms, set to 200 ms by the first tick, and stopped and
        /// released in Dispose.
        /// </summary>
        private Timer timer;

        private MetroScrollBar verticalScrollbar;
        private MetroScrollBar horizontalScrollbar;
        private MetroPanel innerPanel;

        /// <summary>
        /// Children added here are the ones that scroll, since the inner panel is the one with
        /// AutoScroll and the one SetScrollbars resizes.
        /// </summary>
        public MetroPanel InnerPanel
        {
            get { return innerPanel; }
        }

        /// <summary>
        /// With AutoScrollbar off, this flag alone decides whether the bar shows; with it on, the
        /// inner panel's own scroll in that direction must also be visible.
        /// </summary>
        [Category("Metro Appearance")]
        public bool VerticalScrollbar { get; set; }
        [Category("Metro Appearance")]
        public bool HorizontalScrollbar { get; set; }
        [Category("Metro Appearance")]
        public bool AutoScrollbar { get; set; }
        [Category("Metro Appearance")]
        public string ScrollbarStyle
        {
            // Both bars are styled together, so the horizontal bar's style is returned unless it
            // is null, and then the vertical bar's is.
            get
            {
                if (horizontalScrollbar.Style != null)
                    return (horizontalScrollbar.Style);
                else
                    return (verticalScrollbar.Style);
            }
            set
            {
                horizontalScrollbar.Style = value;
                verticalScrollbar.Style = value;
            }
        }

        /// <summary>
        /// Bar thickness in pixels; SetScrollbars subtracts it from this panel's height to size the
        /// inner panel.
        /// </summary>
        [Category("Metro Appearance")]
        public int HorizontalScrollbarSize
        {
            get { return horizontalScrollbar.ScrollbarSize; }
            set { horizontalScrollbar.ScrollbarSize = value; }
        }
        [Category("Metro Appearance")]
        public int VerticalScrollbarSize
        {
            get { return verticalScrollbar.ScrollbarSize; }
            set { verticalScrollbar.ScrollbarSize = value; }
        }

        /// <summary>
        /// Only the inner panel's engine is replaced and base.SetLayoutEngine is not called.
        /// </summary>
        public override void SetLayoutEngine(LayoutEngine _layoutEngine)
        {
            innerPanel.SetLayoutEngine(_layoutEngine);
        }

        /// <summary>
        /// The timer starts here because the inner panel's handlers are only hooked on its first
        /// tick.
        /// </summary>
        public MetroScrollablePanel()
        {
            this.InitializeComponent();

            innerPanel.AutoScroll = true;

            horizontalScrollbar.Scroll += new ScrollEventHandler(Scrollbar_Scroll);
            verticalScrollbar.Scroll += new ScrollEventHandler(Scrollbar_Scroll);

            timer = new Timer();
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Interval = 400;
            timer.Start();

        }

        bool innerHandlersHooked = false;
        /// <summary>
        /// Every tick re-syncs the bars, so they catch up with content changes that raise no event.
        /// The flag is set even if the disposal check skips the hook-up, so this block runs once.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            SetScrollbars();
            if (!innerHandlersHooked)
            {
                if (!Disposing || IsDisposed)
                {
                    timer.Interval = 200;
                    innerPanel.SizeChanged += new EventHandler(InnerPanel_SizeChanged);
                    innerPanel.Layout += new LayoutEventHandler(InnerPanel_Layout);
                }
                innerHandlersHooked = true;
            }
        }

        /// <summary>
        /// Set by Scrollbar_Scroll and cleared by the next InnerPanel_Layout, so that single layout
        /// keeps the scroll position.
        /// </summary>
        bool scrolled = false;
        void InnerPanel_Layout(object sender, LayoutEventArgs e)
        {
            // Each layout of the inner panel scrolls it back to the top-left before the bars are
            // resized, except the layout that a scroll of the bars leaves pending (under Mono),
            // which keeps the position.
            if (!scrolled)
                innerPanel.AutoScrollPosition = new Point(0);
            scrolled = false;
            SetScrollbars();
        }

        void InnerPanel_SizeChanged(object sender, System.EventArgs e)
        {
            SetScrollbars();
        }

        /// <summary>
        /// Bar values are positive offsets; assigning them scrolls the inner panel, which then
        /// reports its position as negative numbers.
        /// </summary>
        private void Scrollbar_Scroll(object sender, ScrollEventArgs e)
        {
            innerPanel.AutoScrollPosition = new Point(horizontalScrollbar.Value, verticalScrollbar.Value);
            scrolled = true;
        }

        /// <summary>
        /// For example, a 530×493 panel showing both 10-pixel bars gives a 520×483 inner panel, a
        /// vertical bar at (520,0) sized 10×483 and a horizontal bar sized 520×10.
        /// </summary>
        void SetScrollbars()
        {
            int innerControlWidth;
            int innerControlHeight;
            if (AutoScrollbar)
            {
                if (innerPanel.VerticalScroll.Visible && VerticalScrollbar)
                {
                    innerControlWidth = Width - VerticalScrollbarSize;
                    verticalScrollbar.Location = new Point(Width - VerticalScrollbarSize, 0);
                    verticalScrollbar.BringToFront();
                    verticalScrollbar.Visible = true;
                }
                else
                {
                    innerControlWidth = Width;
                    verticalScrollbar.Visible = false;
                }

                if (innerPanel.HorizontalScroll.Visible && HorizontalScrollbar)
                {
                    innerControlHeight = Height - HorizontalScrollbarSize;
                    horizontalScrollbar.Location = new Point(0, Height - HorizontalScrollbarSize);
                    horizontalScrollbar.Visible = true;
                    horizontalScrollbar.BringToFront();
                }
                else
                {
                    innerControlHeight = Height;
                    horizontalScrollbar.Visible = false;
                }
            }
            else
            {
                if (VerticalScrollbar)
                {
                    innerControlWidth = Width - VerticalScrollbarSize;
                    verticalScrollbar.Location = new Point(Width - VerticalScrollbarSize, 0);
                    verticalScrollbar.Visible = true;
                    verticalScrollbar.BringToFront();
                }
                else
                {
                    innerControlWidth = Width;
                    verticalScrollbar.Visible = false;
                }

                if (HorizontalScrollbar)
                {
                    innerControlHeight = Height - HorizontalScrollbarSize;
                    horizontalScrollbar.Visible = true;
                    horizontalScrollbar.BringToFront();
                }
                else
                {
                    innerControlHeight = Height;
                    horizontalScrollbar.Visible = false;
                }

            }

            // Layout is suspended so the resize is laid out once; resuming can raise
            // InnerPanel_Layout, which calls back into this method.
            innerPanel.SuspendLayout();
            innerPanel.Size = new Size(innerControlWidth, innerControlHeight);
            innerPanel.ResumeLayout();

            if (horizontalScrollbar.Visible)
            {
                horizontalScrollbar.SuspendLayout();
                horizontalScrollbar.Size = new Size(innerControlWidth, HorizontalScrollbarSize);
                horizontalScrollbar.Minimum = 0;
                // Maximum is the full scrollable content width. With Maximum 1200 and a 520-pixel
                // bar, LargeChange becomes 1200/520 + 520 = 2 + 520 = 522; the width check avoids
                // dividing by zero.
                horizontalScrollbar.Maximum = innerPanel.DisplayRectangle.Width;
                if (horizontalScrollbar.Width != 0)
                    horizontalScrollbar.LargeChange = (horizontalScrollbar.Maximum / horizontalScrollbar.Width) + innerControlWidth;
                horizontalScrollbar.SmallChange = 15;
                // AutoScrollPosition is negative once scrolled, so its absolute value is the bar
                // position.
                horizontalScrollbar.Value = Math.Abs(innerPanel.AutoScrollPosition.X);
                horizontalScrollbar.ResumeLayout();
            }

            if (verticalScrollbar.Visible)
            {
                verticalScrollbar.SuspendLayout();
                verticalScrollbar.Size = new Size(VerticalScrollbarSize, innerControlHeight);
                // The location is set again here, keeping the bar on the right edge after a width
                // change in either branch.
                verticalScrollbar.Location = new Point(Width - VerticalScrollbarSize, 0);
                verticalScrollbar.Minimum = 0;
                verticalScrollbar.Maximum = innerPanel.DisplayRectangle.Height;
                if (verticalScrollbar.Height != 0)
                    verticalScrollbar.LargeChange = (verticalScrollbar.Maximum / verticalScrollbar.Height) + innerControlHeight;
                verticalScrollbar.SmallChange = 15;
                verticalScrollbar.Value = Math.Abs(innerPanel.AutoScrollPosition.Y);
                verticalScrollbar.ResumeLayout();
            }
        }

        private void InitializeComponent()
        {
            this.verticalScrollbar = new FenreLor.Controls.MetroScrollBar();
            this.horizontalScrollbar = new FenreLor.Controls.MetroScrollBar();
            this.innerPanel = new FenreLor.Controls.MetroPanel();
            this.SuspendLayout();
            // 
            // verticalScrollbar
            // 
            this.verticalScrollbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.verticalScrollbar.LargeChange = 10;
            this.verticalScrollbar.Location = new System.Drawing.Point(520, 0);
            this.verticalScrollbar.Maximum = 100;
            this.verticalScrollbar.Minimum = 0;
            this.verticalScrollbar.MouseWheelBarPartitions = 10;
            this.verticalScrollbar.Name = "verticalScrollbar";
            this.verticalScrollbar.Orientation = FenreLor.Controls.MetroScrollOrientation.Vertical;
            this.verticalScrollbar.ScrollbarSize = 10;
            this.verticalScrollbar.Size = new System.Drawing.Size(10, 483);
            this.verticalScrollbar.TabIndex = 0;
            this.verticalScrollbar.UseBarColor = true;
            this.verticalScrollbar.Visible = false;
            this.verticalScrollbar.UseSelectable = true;
            // 
            // horizontalScrollbar
            // 
            this.horizontalScrollbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.horizontalScrollbar.LargeChange = 10;
            this.horizontalScrollbar.Location = new System.Drawing.Point(0, 483);
            this.horizontalScrollbar.Maximum = 100;
            this.horizontalScrollbar.Minimum = 0;
            this.horizontalScrollbar.MouseWheelBarPartitions = 10;
            this.horizontalScrollbar.Name = "horizontalScrollbar";
            this.horizontalScrollbar.Orientation = FenreLor.Controls.MetroScrollOrientation.Horizontal;
            this.horizontalScrollbar.ScrollbarSize = 10;
            this.horizontalScrollbar.Size = new System.Drawing.Size(520, 10);
            this.horizontalScrollbar.TabIndex = 1;
            this.horizontalScrollbar.UseBarColor = true;
            this.horizontalScrollbar.Visible = false;
            this.horizontalScrollbar.UseSelectable = true;
            // 
            // innerPanel
            // 
            this.innerPanel.BackColor = System.Drawing.Color.White;
            this.innerPanel.Border = new System.Windows.Forms.Padding(0);
            this.innerPanel.Location = new System.Drawing.Point(0, 0);
            this.innerPanel.Name = "innerPanel";
            this.innerPanel.Size = new System.Drawing.Size(520, 483);
            this.innerPanel.TabIndex = 2;
            this.innerPanel.UseSelectable = true;
            // 
            // MetroScrollablePanel
            // 
            this.Controls.Add(this.innerPanel);
            this.Controls.Add(this.horizontalScrollbar);
            this.Controls.Add(this.verticalScrollbar);
            this.Name = "MetroScrollablePanel";
            this.Size = new System.Drawing.Size(530, 493);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Stopping the timer ends the ticks that call SetScrollbars.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            timer.Stop();
            timer.Dispose();
        }
    }
}

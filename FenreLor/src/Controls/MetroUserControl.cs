namespace FenreLor.Controls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
 using System.Windows.Forms.Layout;
    using FenreLor.Themes;
    using FenreLor.Interfaces;
    using System;
    using MetroDesign = FenreLor.Design.Controls;

    /// <summary>
    /// Themed content panel: the background and border colours come from the theme entry named by
    /// Style, the header band from HeaderStyle, and a replaceable layout engine is kept in a field.
    /// </summary>
    public class MetroUserControl : UserControl, IMetroControl
    {
        private string controlStyle = "Content";
        private int headerHeight = 60;
        private Padding border = new Padding(0);
        private ButtonBorderStyle lborderStyle = ButtonBorderStyle.Solid;
        private string headerStyle = "Header";
        private LayoutEngine layoutEngine;


        [Category("Metro Appearance"), DefaultValue("Content")]
        public virtual string Style
        {
            get { return this.controlStyle; }
            set { this.controlStyle = value; }
        }

        [Category("Metro Appearance"), DefaultValue("Header")]
        public virtual string HeaderStyle
        {
            get { return this.headerStyle; }
            set { this.headerStyle =  value; }
        }

        [Browsable(false), Category("Metro Behaviour"), DefaultValue(false)]
        public bool UseSelectable
        {
            get { return this.GetStyle(ControlStyles.Selectable); }
            set { this.SetStyle(ControlStyles.Selectable, value); }
        }
        
        /// <summary>
        /// Gets or sets the height of the header.
        /// </summary>
        /// <value>The height of the header.</value>
        [Browsable(true), Category("Metro Appearance"), DefaultValue(60)]
        public int HeaderHeight
        {
            get { return this.headerHeight; }
            // Only HeaderHeight repaints when set; Style, HeaderStyle, Border and BorderStyle
            // changes show on the next repaint.
            set { this.headerHeight = value; this.Invalidate(); }
        }

        [Category("Metro Appearance"), DefaultValue(0)]
        public Padding Border
        {
            get { return this.border; }
            set { this.border = value; }
        }

        [Category("Metro Appearance"), DefaultValue(ButtonBorderStyle.Solid)]
        public ButtonBorderStyle BorderStyle
        {
            get { return this.lborderStyle; }
            set { this.lborderStyle = value; }
        }
        
        /// <summary>
        /// The base engine is cached lazily on first read. Passing null to SetLayoutEngine makes
        /// the next read fall back to the base engine again.
        /// </summary>
        public override LayoutEngine LayoutEngine
        {
            get { 
                if (layoutEngine == null)
                {
                    layoutEngine = base.LayoutEngine;
                }
                return layoutEngine; 
            }
        }

        public LayoutEngine BaseLayoutEngine
        {
            get
            {
                return base.LayoutEngine;
            }
        }
        public bool IsDefaultLayoutEngine
        {
            get {
                // True until SetLayoutEngine installs a different engine.
                return LayoutEngine == base.LayoutEngine;
            }
        }

        public virtual void SetLayoutEngine(LayoutEngine _layoutEngine)
        {
            layoutEngine = _layoutEngine;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetroUserControl"/> class.
        /// </summary>
        public MetroUserControl()
        {
            // With UserPaint and AllPaintingInWmPaint, the erase pass is skipped and OnPaint draws
            // the background itself.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// When this method is overridden in a derived class, the 
        /// <see cref="E:System.Windows.Forms.Control.Paint"/> event is raised to paint the background.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs e) { 
            try
            {
                // The theme lookup falls back to the control's own BackColor when the style has no
                // entry.
                Color lcolor = (ThemeManager.GetColor("BackColor", Style, this.BackColor));
                // Only paint the BackColor if the alpha is 255 and if the BackgroundImage 
                // is NULL. If the BackgroundImage is not NULL then the Paint event will 
                // paint the image, don't bother painting here.
                if (lcolor.A == 255 && this.BackgroundImage == null)
                {
                    e.Graphics.Clear(lcolor);
                }
                else
                {
                    // The base handles translucent colours and background images.
                    base.OnPaintBackground(e);
                }
            }
            catch
            {
                // A failure while painting schedules another repaint instead of letting the
                // exception leave the paint handler.
                this.Invalidate();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Background, header, border and foreground are drawn in that order, so the
                // overrides in subclasses paint on top of everything.
                if (this.GetStyle(ControlStyles.AllPaintingInWmPaint))
                {
                    this.OnPaintBackground(e);
                }

                // A zero or negative height draws no header band; a header style without a colour
                // gives a white band.
                if (this.HeaderHeight > 0) 
                { 
                    using (SolidBrush bhead = new SolidBrush(ThemeManager.GetColor("BackColor", this.HeaderStyle , Color.White)))
                    {
                        try
                        {
                            // For a 300-pixel-wide control with the default height, this fills
                            // (0,0) to (300,60).
                            Rectangle lrect = new Rectangle(0, 0, this.ClientRectangle.Width, this.HeaderHeight);
                            e.Graphics.FillRectangle(bhead, lrect);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                Color lBorderColor = (ThemeManager.GetColor("BorderColor", Style, this.BackColor));
                // Each side uses its own width from Border; a side with width 0 is not drawn.
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, lBorderColor, Border.Left, BorderStyle, lBorderColor, Border.Top, BorderStyle, lBorderColor, Border.Right, BorderStyle, lBorderColor, Border.Bottom, BorderStyle);
                this.OnPaintForeground(e);
                base.OnPaint(e);
            }
            catch
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Hook for subclasses; it runs after the header and border are drawn.
        /// </summary>
        protected virtual void OnPaintForeground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.EnabledChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            this.Invalidate();
        }

    }
}

/*
 * Paints a panel in theme colours: the background uses the theme's BackColor for Style, then a
 * solid border is drawn in the theme's BorderColor, with each side's width taken from Border.
 * Layout goes through LayoutEngine, which falls back to the Panel's own engine until
 * SetLayoutEngine supplies another. An IControlLayout engine is given the panel's size before each
 * layout pass. Exceptions while painting are caught and turned into a repaint request.
 */
namespace FenreLor.Controls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Layout;
    using FenreLor.Themes;
    using FenreLor.Interfaces;
    using FenreLor.Layouts;

    /// <summary>
    /// Themed panel: background and border colours come from the theme entry named by Style, and
    /// a replaceable layout engine is kept in a field. The constructor sets fields only, because
    /// subclasses override Style and SetLayoutEngine.
    /// </summary>
    public class MetroPanel : Panel, IMetroControl
    {
        private string controlStyle = "Panel";
        private Padding border = new Padding(0);
        private LayoutEngine layoutEngine;

        [Category("Metro Appearance"), DefaultValue("Panel")]
        public virtual string Style
        {
            get { return this.controlStyle; }
            set { this.controlStyle = value; }
        }

        [Browsable(false), Category("Metro Behaviour"), DefaultValue(false)]
        public bool UseSelectable
        {
            // Maps straight onto ControlStyles.Selectable, so the panel can take focus only while
            // this is true.
            get { return this.GetStyle(ControlStyles.Selectable); }
            set { this.SetStyle(ControlStyles.Selectable, value); }
        }

        [Category("Metro Appearance")]
        public Padding Border
        {
            get { return this.border; }
            set { this.border = value; }
        }

        public override LayoutEngine LayoutEngine
        {
            get
            {
                // The base engine is fetched on first read and cached. Setting null through
                // SetLayoutEngine makes the next read fall back to the base engine again.
                if (layoutEngine == null)
                {
                    layoutEngine = base.LayoutEngine;
                }
                return layoutEngine;
            }
        }

        public virtual void SetLayoutEngine(LayoutEngine _layoutEngine)
        {
            layoutEngine = _layoutEngine;
        }

        public MetroPanel()
        {
            // AllPaintingInWmPaint suppresses the separate erase step, so OnPaint has to call
            // OnPaintBackground itself.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Paging engines such as FlowLayout read the page metrics that GetPageSize stores, so it
        /// runs before every layout.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            IControlLayout controlLayout = this.LayoutEngine as IControlLayout;
            if (controlLayout != null)
            {
                controlLayout.GetPageSize(this, this.Size);
            }
            base.OnLayout(levent);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                // An opaque theme colour is cleared in directly; anything else goes to base
                // painting.
                Color lcolor = ThemeManager.GetColor("BackColor", Style, this.BackColor);
                // Example: Style "Panel" gives White with alpha 255, so with no background image
                // the surface is cleared directly; a partly transparent colour goes to base
                // painting instead.
                if (lcolor.A == 255 && this.BackgroundImage == null)
                {
                    e.Graphics.Clear(lcolor);
                }
                else
                {
                    base.OnPaintBackground(e);
                }
            }
            catch
            {
                // Schedules another paint rather than letting the exception leave the paint
                // handler.
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (this.GetStyle(ControlStyles.AllPaintingInWmPaint))
                {
                    this.OnPaintBackground(e);
                }
                // A style without BorderColor, such as "Header", falls back to the control's
                // BackColor. The default Border of 0 on all sides draws no border.
                Color lBorderColor = ThemeManager.GetColor("BorderColor", Style, this.BackColor);
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, lBorderColor, Border.Left, ButtonBorderStyle.Solid, lBorderColor, Border.Top, ButtonBorderStyle.Solid, lBorderColor, Border.Right, ButtonBorderStyle.Solid, lBorderColor, Border.Bottom, ButtonBorderStyle.Solid);
                base.OnPaint(e);
            }
            catch
            {
                this.Invalidate();
            }
        }
    }
}

namespace FenreLor.Controls
{
    using FenreLor.Design.Controls;
    using System.Windows.Forms;
    using System.Drawing;
    using FenreLor.Interfaces;
    using FenreLor.Drawing;
    using FenreLor.Themes;
    using System;
    using System.ComponentModel;    

    /// <summary>
    /// Wizard step button: its text is drawn over a themed background, and a right-pointing arrow
    /// is added unless it is the last step.
    /// </summary>
    [Designer(typeof(MetroButtonDesigner)), DefaultEvent("Click"), ToolboxBitmap(typeof(Button))]
    public class NextStepButton : Button, IMetroControl
    {
        private string controlStyle = "Button";

        [Category("Metro Appearance"), DefaultValue("Button")]
        public string  Style
        {
            get { return controlStyle; }
            set { controlStyle = value; }
        }

        [Browsable(false), Category("Metro Behaviour"), DefaultValue(false)]
        public bool UseSelectable
        {
            get { return this.GetStyle(ControlStyles.Selectable); }
            set { this.SetStyle(ControlStyles.Selectable, value); }
        }

        bool displayFocusRectangle = false;
        [DefaultValue(false), Category("Metro Appearance")]
        public bool DisplayFocus
        {
            get { return displayFocusRectangle; }
            set { displayFocusRectangle = value; }
        }

        private bool isHovered = false;
        private bool isPressed = false;
        private bool isFocused = false;

        [DefaultValue(false), Category("Metro Appearance")]
        public  bool IsLast
        {
            // The arrow is suppressed when this is set, which marks the final step.
            get;set;
        }

        public NextStepButton()
        {
            // AllPaintingInWmPaint is not set here, so the background normally arrives through the
            // separate erase pass. OnPaint only draws it itself if that style is turned on later.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            // Use the default Metro font
            this.Font =  MetroFonts.Control(this.Font);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {

                Color backColor =  (ThemeManager.GetColor("BackColor", this.Style, this.BackColor));

                // The later checks override the earlier ones, so disabled wins over pressed, and
                // pressed wins over hovered.
                if (this.isHovered && !this.isPressed && this.Enabled)
                {
                    backColor =  (ThemeManager.GetColor("BackColor", Style, this.BackColor)); 
                }
                // Pressed colours need both flags, so a press that has left the button falls back
                // to the normal colours.
                if (this.isHovered && this.isPressed && this.Enabled)
                {
                    backColor = (ThemeManager.GetColor("BackColor.Press", Style, this.BackColor));
                }
                if (!this.Enabled)
                {
                    backColor =  (ThemeManager.GetColor("BackColor.Disabled", Style, this.BackColor));
                }

                // Only paint the BackColor if the alpha is 255 and if the BackgroundImage 
                // is NULL. If the BackgroundImage is not NULL then the Paint event will 
                // paint the image, don't bother painting here.
                if (this.BackColor.A == 255 && this.BackgroundImage == null)
                {
                    e.Graphics.Clear(backColor);
                }
                else
                {
                    base.OnPaintBackground(e);
                }
            }
            catch
            {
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

                this.OnPaintForeground(e);
            }
            catch
            {
                this.Invalidate();
            }

        }

        protected virtual void OnPaintForeground(PaintEventArgs e)
        {
            Color borderColor;
            Color foreColor;

            // This follows the same priority as the background, but written as an else-chain. The
            // hovered and default branches read the same keys.
            if (this.isHovered && !this.isPressed && this.Enabled)
            {
                borderColor = (ThemeManager.GetColor("BorderColor", Style, this.BackColor)); 
                foreColor =  (ThemeManager.GetColor("ForeColor", Style, this.BackColor));
            }
            else if (this.isHovered && this.isPressed && this.Enabled)
            {
                borderColor =  (ThemeManager.GetColor("BorderColor.Press", Style, this.BackColor)); 
                foreColor =  (ThemeManager.GetColor("ForeColor.Press", Style, this.BackColor));
            }
            else if (!this.Enabled)
            {
                borderColor =  (ThemeManager.GetColor("BorderColor.Disabled", Style, this.BackColor)); 
                foreColor =  (ThemeManager.GetColor("ForeColor.Disabled", Style, this.BackColor));
            }
            else
            {
                borderColor =  (ThemeManager.GetColor("BorderColor", Style, this.BackColor)); 
                foreColor = (ThemeManager.GetColor("ForeColor", Style, this.BackColor));
            }

            if (!IsLast)
            {
                using (Pen borderPen = new Pen(borderColor))
                {
                    // The sizes come from the client rectangle, so a partial repaint draws the
                    // arrow in the same place. For a 120×40 button, the tip is at (118,20) and the
                    // arms start at (112,9) and (112,31).
                    int h = this.ClientRectangle.Height;
                    int w = this.ClientRectangle.Width;
                    Point tip = new Point(w - 2, h / 2);
                    Point upperArmStart = new Point(w - 8, h / 2 - 11);
                    Point lowerArmStart = new Point(w - 8, h / 2 + 11);                    
                    e.Graphics.DrawLine(borderPen, upperArmStart, tip);
                    e.Graphics.DrawLine(borderPen, lowerArmStart, tip);
                } 
            }
            // Draw the button text
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, foreColor, MetroPaint.GetTextFormatFlags(this.TextAlign, true));

            // If the button is in focus and has the "DisplayFocus" property set to TRUE then 
            // draw the standard focus rectangle.
            if (this.displayFocusRectangle && this.isFocused) ControlPaint.DrawFocusRectangle(e.Graphics, this.ClientRectangle);

        }

        #region Enter and Leave events for Keyboard support
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.GotFocus"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            // Keyboard focus reuses the hover colours, so a focused button looks highlighted
            // without the mouse.
            this.isFocused = true;
            this.isHovered = true;

            this.Invalidate();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.LostFocus"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            this.isFocused = false;
            this.isHovered = false;
            // Focus loss also clears the pressed state, so the button cannot stay drawn as
            // pressed.
            this.isPressed = false;

            this.Invalidate();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Enter"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnEnter(EventArgs e)
        {
            this.isFocused = true;
            this.isHovered = true;

            this.Invalidate();
            base.OnEnter(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Leave"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLeave(EventArgs e)
        {
            this.isFocused = false;
            this.isHovered = false;
            this.isPressed = false;

            this.Invalidate();
            base.OnLeave(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.KeyDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs"/> that contains the event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Space is the key that clicks a Button, so it shows the pressed colours while held.
            if (e.KeyCode == Keys.Space)
            {
                this.isHovered = true;
                this.isPressed = true;

                this.Invalidate();
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.KeyUp"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs"/> that contains the event data.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releasing Space clears pressed, as in MetroButton.
            if (e.KeyCode == Keys.Space)
                this.isPressed = false;
            this.Invalidate();
            base.OnKeyUp(e);
        }
        #endregion

        #region Mouse move, enter, press, leave, up events
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseEnter"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            this.isHovered = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button shows a press; other buttons leave the look unchanged.
            if (e.Button == MouseButtons.Left)
            {
                this.isPressed = true;
                this.Invalidate();
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseUp"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.isPressed = false;
            this.Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseLeave"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // While focused, the hover look stays after the mouse leaves, matching the focus
            // handlers.
            if (!this.isFocused)
            {
                this.isHovered = false;
            }

            this.Invalidate();
            base.OnMouseLeave(e);
        }
        #endregion

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.EnabledChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // The base call runs first so Enabled already holds the new value when the repaint
            // reads it.
            base.OnEnabledChanged(e);

            this.Invalidate();
        }

    }
}

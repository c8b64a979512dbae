using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FenreLor.Drawing;
using FenreLor.Interfaces;
using FenreLor.Themes;

namespace FenreLor.Controls
{
    /// <summary>
    /// Botón con manejo integrado de temas y colores mediante ThemeManager
    /// </summary>
    [Designer(@"System.Windows.Forms.Design.UserControlDocumentDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.ComponentModel.Design.IRootDesigner))]
    [Designer(@"System.Windows.Forms.Design.ControlDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Designer(typeof(FenreLor.Design.Controls.MetroButtonDesigner))]
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ToolboxBitmap(typeof(System.Windows.Forms.Button))]
    [DefaultEvent("Click")]
    public class MetroButton : System.Windows.Forms.Button, IMetroControl
    {
        private string buttonStyle = "Button";
        private string baseStyle = "";
        /// <summary>
        /// Any value of zero or less means square corners. The default, -1, is square.
        /// </summary>
        private int radius = -1;
        private Image icon = null;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ContentAlignment? iconAlign = null;

        private bool displayFocusRectangle = false;

        [DefaultValue(DashStyle.Solid)]
        [Category("Metro Appearance")]
        public DashStyle BorderDashStyle { get; set; } = DashStyle.Solid;

        private MetroButtonSize metroButtonSize = MetroButtonSize.Small;
        private MetroButtonWeight metroButtonWeight = MetroButtonWeight.Bold;
        private bool enableSelectable = true;

        /// <summary>
        /// Estilo del botón gestionado por ThemeManager
        /// </summary>
        [Category("Metro Appearance")]
        [DefaultValue("Button")]
        public string Style
        {
            get { return buttonStyle; }
            set
            {
                buttonStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Estilo base para contraste
        /// </summary>
        [Category("Metro Appearance")]
        [DefaultValue("")]
        public string BaseStyle
        {
            get { return baseStyle; }
            set
            {
                // This is used only for the area outside the rounded shape when Radius > 0.
                baseStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Radio de esquinas redondeadas
        /// </summary>
        [Category("Metro Appearance")]
        public int Radius
        {
            get { return radius; }
            set
            {
                radius = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Habilita el foco seleccionable
        /// </summary>
        [Browsable(false)]
        [Category("Metro Behaviour")]
        [DefaultValue(false)]
        public bool UseSelectable
        {
            // UseSelectable and EnableSelectable both write ControlStyles.Selectable, and the last
            // one set wins. UseSelectable reads the style itself, while EnableSelectable returns
            // its stored field, so the two can disagree.
            get { return this.GetStyle(ControlStyles.Selectable); }
            set { this.SetStyle(ControlStyles.Selectable, value); }
        }

        /// <summary>
        /// Icono del botón
        /// </summary>
        [Bindable(true)]
        [Localizable(true)]
        public Image Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Alineación del icono
        /// </summary>
        public ContentAlignment? IconAlign
        {
            get { return iconAlign; }
            // Changing the alignment does not repaint by itself. It takes effect at the next
            // paint.
            set => iconAlign = value;
        }

        private Rectangle iconRectangle;

        /// <summary>
        /// Rectángulo del icono
        /// </summary>
        public Rectangle IconRectangle
        {
            get { return iconRectangle; }
            set
            {
                iconRectangle = value;
                Invalidate();
            }
        }

        private Image fullImage;

        /// <summary>
        /// Imagen de fondo
        /// </summary>
        public Image FullImage
        {
            get { return fullImage; }
            set
            {
                fullImage = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Muestra rectángulo de foco
        /// </summary>
        [DefaultValue(false)]
        [Category("Metro Appearance")]
        public bool DisplayFocus
        {
            get { return displayFocusRectangle; }
            set { displayFocusRectangle = value; }
        }

        /// <summary>
        /// Espesores del borde
        /// </summary>
        [Category("Metro Appearance")]
        public Padding Border
        {
            // Thickness in pixels per side. It also shrinks the text area. Changing it does not
            // repaint by itself.
            get; set;
        }

        /// <summary>
        /// Tamaño de fuente
        /// </summary>
        [DefaultValue(MetroButtonSize.Small)]
        [Category("Metro Appearance")]
        public MetroButtonSize FontSize
        {
            get { return metroButtonSize; }
            set { metroButtonSize = value; }
        }

        /// <summary>
        /// Peso de fuente
        /// </summary>
        [DefaultValue(MetroButtonWeight.Bold)]
        [Category("Metro Appearance")]
        public MetroButtonWeight FontWeight
        {
            get { return metroButtonWeight; }
            set { metroButtonWeight = value; }
        }

        /// <summary>
        /// Control de selección
        /// </summary>
        [Category("Metro Appearance")]
        public bool EnableSelectable
        {
            get { return enableSelectable; }
            set
            {
                enableSelectable = value;
                if (!EnableSelectable)
                {
                    SetStyle(ControlStyles.Selectable, false);
                }
                else
                {
                    SetStyle(ControlStyles.Selectable, true);
                }
            }
        }

        private bool isHovered = false;
        private bool isPressed = false;
        private bool isFocused = false;

        /// <summary>
        /// Constructor del botón
        /// </summary>
        public MetroButton() : base()
        {
            // UserPaint routes all drawing through the overrides below. ResizeRedraw repaints
            // everything on resize, so corners and the right and bottom borders are recomputed.
            // SupportsTransparentBackColor allows the non-opaque BackColor that is assigned during
            // background painting.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.OptimizedDoubleBuffer,
                true);
        }

        // ==========================================
        // MÉTODOS DE PINTURA CON THEMEMANAGER INTEGRATION
        // ==========================================

        /// <summary>
        /// Personalizado el pintado del fondo del control
        /// </summary>
        /// <param name="e">Evento de pintado</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                // Colour precedence: pressed needs hover as well as Enabled, and the disabled
                // colour applies whenever the control is disabled. Pressing without hover, such as
                // holding the mouse after leaving, paints the normal colour.
                Color calculatedBackColor = ThemeManager.GetColor("BackColor", Style, this.BackColor);

                // Aplicar estados visuales
                if (isHovered && !isPressed && this.Enabled)
                {
                    calculatedBackColor = ThemeManager.GetColor("BackColor", Style, this.BackColor);
                }
                else if (isHovered && isPressed && this.Enabled)
                {
                    calculatedBackColor = ThemeManager.GetColor("BackColor.Press", Style, this.BackColor);
                }
                else if (!this.Enabled)
                {
                    calculatedBackColor = ThemeManager.GetColor("BackColor.Disabled", Style, this.BackColor);
                }

                // Only an opaque colour with no BackgroundImage is painted directly. Anything else
                // is handed to base painting so WinForms composes transparency and images.
                if (calculatedBackColor.A == 255 && this.BackgroundImage == null)
                {
                    if (Radius > 0)
                    {
                        // With rounded corners, the whole client area is first cleared to the
                        // BaseStyle background and the rounded shape is then filled over it, so
                        // the pixels outside the arcs show the BaseStyle colour. Swapping these
                        // two steps would wipe out the shape.
                        Color baseColor = ThemeManager.GetColor("BackColor", BaseStyle, this.BackColor);
                        e.Graphics.Clear(baseColor);
                        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        FillRoundRectangle(e.Graphics, this.ClientRectangle, calculatedBackColor, Radius);
                    }
                    else
                    {
                        e.Graphics.Clear(calculatedBackColor);
                    }
                }
                else
                {
                    // This writes the themed colour into BackColor so base painting uses it. Every
                    // theme lookup also passes this.BackColor as its fallback, so the value
                    // written here becomes the fallback for later paints. Setting BackColor to a
                    // new value also raises BackColorChanged and requests another repaint.
                    this.BackColor = calculatedBackColor;
                    base.OnPaintBackground(e);
                }
            }
            catch
            {
                // Any exception while painting is swallowed, and another repaint is requested
                // instead.
                Invalidate();
            }
        }

        /// <summary>
        /// Rellena un rectángulo redondeado
        /// </summary>
        /// <param name="g">Superficie de dibujo</param>
        /// <param name="rectangle">Rectángulo a rellenar</param>
        /// <param name="backColor">Color de fondo</param>
        /// <param name="r">Radio del rectángulo</param>
        private void FillRoundRectangle(Graphics g, Rectangle rectangle, Color backColor, int r)
        {
            // Right and Bottom are exclusive, so the rectangle is shrunk by one pixel to keep the
            // path's right and bottom edges inside the control. For example, a 100x40 control
            // gives a path running to x=99 and y=39.
            rectangle = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
            Brush b = new SolidBrush(backColor);
            g.FillPath(b, GetRoundRectangle(rectangle, r));
        }

        /// <summary>
        /// Obtiene el camino gráfico de un rectángulo redondeado
        /// </summary>
        /// <param name="rectangle">Rectángulo de referencia</param>
        /// <param name="r">Radio del rectángulo</param>
        /// <returns>Camino gráfico del rectángulo redondeado</returns>
        private GraphicsPath GetRoundRectangle(Rectangle rectangle, int r)
        {
            // The path is built clockwise from the top edge. Each straight edge stops r short of a
            // corner, and a quarter arc in a d-by-d box joins it to the next edge: -90..0 is
            // top-right, 0..90 bottom-right, 90..180 bottom-left and 180..270 top-left. With r=8,
            // d=16 and the top-right arc box is (Right-16, Y, 16, 16).
            int d = 2 * r;
            var gp = new GraphicsPath();

            gp.AddLine(new Point(rectangle.X + r, rectangle.Y), new Point(rectangle.Right - r, rectangle.Y));
            gp.AddArc(new Rectangle(rectangle.Right - d, rectangle.Y, d, d), -90, 90);

            gp.AddLine(new Point(rectangle.Right, rectangle.Y + r), new Point(rectangle.Right, rectangle.Bottom - r));
            gp.AddArc(new Rectangle(rectangle.Right - d, rectangle.Bottom - d, d, d), 0, 90);

            gp.AddLine(new Point(rectangle.Right - r, rectangle.Bottom), new Point(rectangle.X + r, rectangle.Bottom));
            gp.AddArc(new Rectangle(rectangle.X, rectangle.Bottom - d, d, d), 90, 90);

            gp.AddLine(new Point(rectangle.X, rectangle.Bottom - r), new Point(rectangle.X, rectangle.Y + r));
            gp.AddArc(new Rectangle(rectangle.X, rectangle.Y, d, d), -180, 90);

            return gp;
        }

        /// <summary>
        /// Personalizado el pintado del control
        /// </summary>
        /// <param name="e">Evento de pintado</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // When AllPaintingInWmPaint is set, WinForms skips the erase-background message,
                // so the background has to be painted here. The constructor does not set that
                // style, so by default the background is painted separately. Paint order is:
                // background, then the full image stretched over the client area, then borders,
                // text, icon and focus rectangle on top.
                if (GetStyle(ControlStyles.AllPaintingInWmPaint))
                {
                    OnPaintBackground(e);
                }
                if (FullImage != null)
                {
                    e.Graphics.DrawImage(FullImage, this.ClientRectangle);
                }
                OnPaintForeground(e);
            }
            catch
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Personaliza el pintado del primer plano del control
        /// </summary>
        /// <param name="e">Evento de pintado</param>
        protected virtual void OnPaintForeground(PaintEventArgs e)
        {
            // The hover and normal branches read the same keys, so hover alone changes nothing
            // here. Pressed without hover uses the normal colours.
            Color borderColor, textColor;

            // Usar ThemeManager para obtener colores según estado
            if (isHovered && !isPressed && this.Enabled)
            {
                borderColor = ThemeManager.GetColor("BorderColor", Style, this.BackColor);
                textColor = ThemeManager.GetColor("ForeColor", Style, this.BackColor);
            }
            else if (isHovered && isPressed && this.Enabled)
            {
                borderColor = ThemeManager.GetColor("BorderColor.Press", Style, this.BackColor);
                textColor = ThemeManager.GetColor("ForeColor.Press", Style, this.BackColor);
            }
            else if (!this.Enabled)
            {
                borderColor = ThemeManager.GetColor("BorderColor.Disabled", Style, this.BackColor);
                textColor = ThemeManager.GetColor("ForeColor.Disabled", Style, this.BackColor);
            }
            else
            {
                borderColor = ThemeManager.GetColor("BorderColor", Style, this.BackColor);
                textColor = ThemeManager.GetColor("ForeColor", Style, this.BackColor);
            }

            using (var pen = new Pen(borderColor))
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // bottomY and rightX are the y of the bottom border and the x of the right border. Each is
                // pulled in by that side's thickness. For example, with Height 40 and
                // Border.Bottom 2, the bottom line sits at y=38.
                var bottomY = (this.Height - Border.Bottom);
                var rightX = (this.Width - Border.Right);

                pen.DashStyle = BorderDashStyle;

                // A square button draws a side only when that side's thickness is above zero. When
                // Radius > 0, all four sides are drawn whatever the Border values are. The top and
                // bottom lines are shortened by Radius at each end, and the left and right sides
                // carry the corner arcs.
                if (Border.Top > 0 && Radius <= 0)
                {
                    pen.Width = Border.Top;
                    e.Graphics.DrawLine(pen, new Point(0, 0), new Point(this.Width, 0));
                }
                else if (Radius > 0)
                {
                    pen.Width = Border.Top;
                    e.Graphics.DrawLine(pen, new Point(Radius, 0), new Point(this.Width - Radius, 0));
                }

                if (Border.Bottom > 0 && Radius <= 0)
                {
                    pen.Width = Border.Bottom;
                    e.Graphics.DrawLine(pen, new Point(0, bottomY), new Point(this.Width, bottomY));
                }
                else if (Radius > 0)
                {
                    pen.Width = Border.Top;
                    e.Graphics.DrawLine(pen, new Point(Radius, bottomY), new Point(this.Width - Radius, bottomY));
                }

                if (Border.Left > 0 && Radius <= 0)
                {
                    pen.Width = Border.Left;
                    e.Graphics.DrawLine(pen, new Point(0, 0), new Point(0, bottomY));
                }
                else if (Radius > 0)
                {
                    pen.Width = Border.Left;
                    // The left side draws the bottom-left arc (90..180), then the straight edge,
                    // then the top-left arc (180..270). The right side below mirrors this with
                    // 270..360 and 0..90. Both use rightX and bottomY so the arcs meet the shortened top
                    // and bottom lines.
                    var d = Radius * 2; e.Graphics.DrawArc(pen, new Rectangle(0, bottomY - d, d, d), 90, 90);
                    e.Graphics.DrawLine(pen, new Point(0, bottomY - Radius), new Point(0, Radius));
                    e.Graphics.DrawArc(pen, new Rectangle(0, 0, d, d), 180, 90);
                }

                if (Border.Right > 0 && Radius <= 0)
                {
                    pen.Width = Border.Right;
                    e.Graphics.DrawLine(pen, new Point(rightX, 0), new Point(rightX, bottomY));
                }
                else if (Radius > 0)
                {
                    pen.Width = Border.Right;
                    var d = Radius * 2; e.Graphics.DrawArc(pen, new Rectangle(rightX - d, 0, d, d), 270, 90);
                    e.Graphics.DrawLine(pen, new Point(rightX, Radius), new Point(rightX, bottomY - Radius));
                    e.Graphics.DrawArc(pen, new Rectangle(rightX - d, bottomY - d, d, d), 0, 90);
                }
            }

            // The text box is the client area minus Padding and Border on each side. For example,
            // a 120x40 button with Padding 5 and Border 1 on all sides gives (6, 6, 108, 28). The
            // width or height goes negative if Padding and Border exceed the size.
            var TextRect = new Rectangle(
                       this.Padding.Left + Border.Left,
                       this.Padding.Top + Border.Top,
                       this.ClientRectangle.Width - this.Padding.Left - this.Padding.Right - Border.Left - Border.Right,
                       this.ClientRectangle.Height - this.Padding.Top - this.Padding.Bottom - Border.Top - Border.Bottom
                   );

            // Usar el color calculado por ThemeManager
            TextRenderer.DrawText(
                e.Graphics,
                this.Text,
                MetroFonts.Control(this.Font),
                TextRect,
                textColor,
                MetroPaint.GetTextFormatFlags(this.TextAlign));

            if (Icon != null)
            {
                int iconHeight; int iconWidth;
                // If the image cannot report its size (for instance after being disposed), the
                // method returns. This also skips the focus rectangle.
                try
                {
                    iconHeight = Icon.Height;
                    iconWidth = Icon.Width;
                }
                catch { return; }

                // When IconAlign is null, IconRectangle is used as it stands, position and size.
                // When IconAlign is set, only its Size is kept and the location is computed below.
                // In both cases the icon is scaled to that size, not drawn at its own size.
                Rectangle rect = IconRectangle;
                if (IconAlign != null)
                {
                    int x = 0;
                    int y = 0;
                    // Positions use integer division, which rounds down, and ignore Border. For
                    // example, with MiddleCenter, a 120x40 button and a 24x24 rectangle, the icon
                    // lands at (48, 8).
                    switch (IconAlign ?? ContentAlignment.MiddleCenter)
                    {
                        case ContentAlignment.BottomCenter:
                            x = (Width - IconRectangle.Width) / 2;
                            y = Height - IconRectangle.Height;
                            break;
                        case ContentAlignment.BottomLeft:
                            x = Padding.Left;
                            y = Height - IconRectangle.Height;
                            break;
                        case ContentAlignment.BottomRight:
                            x = Width - IconRectangle.Width - Padding.Right;
                            y = Height - IconRectangle.Height - Padding.Vertical;
                            break;
                        case ContentAlignment.TopCenter:
                            x = (Width - IconRectangle.Width) / 2;
                            y = Padding.Top;
                            break;
                        case ContentAlignment.TopLeft:
                            x = Padding.Left;
                            y = Padding.Top;
                            break;
                        case ContentAlignment.TopRight:
                            x = Width - IconRectangle.Width - Padding.Right;
                            y = Padding.Top;
                            break;
                        case ContentAlignment.MiddleCenter:
                            x = (Width - IconRectangle.Width) / 2;
                            y = (Height - IconRectangle.Height) / 2;
                            break;
                        case ContentAlignment.MiddleLeft:
                            x = Padding.Left;
                            y = (Height - IconRectangle.Height) / 2;
                            break;
                        case ContentAlignment.MiddleRight:
                            x = Width - IconRectangle.Width - Padding.Right;
                            y = (Height - IconRectangle.Height) / 2;
                            break;
                        // This branch is reached only for values outside ContentAlignment. It
                        // leaves the icon at (0, 0).
                        default:
                            break;
                    }
                    rect = new Rectangle(new Point(x, y), IconRectangle.Size);
                }

                e.Graphics.DrawImage(Icon, rect);
            }

            // The focus rectangle is drawn last, over everything else, only when DisplayFocus is
            // on and the control has focus.
            if (displayFocusRectangle && isFocused) ControlPaint.DrawFocusRectangle(e.Graphics, this.ClientRectangle);
        }

        // ==========================================
        // MANEJO DE EVENTOS DE INTERACCIÓN
        // ==========================================

        /// <summary>
        /// Maneja la obtención del foco
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnGotFocus(EventArgs e)
        {
            isFocused = true;
            // Focus sets hover, and OnMouseLeave keeps hover while the control is focused, so a
            // Space press on a focused button reaches the pressed colours, which require hover.
            isHovered = true; // Simular hover para feedback visual
            this.Invalidate();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Maneja la pérdida del foco
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnLostFocus(EventArgs e)
        {
            isFocused = false;
            isHovered = false;
            // Losing focus clears pressed, so a Space release that happens elsewhere does not
            // leave the button drawn pressed.
            isPressed = false; // Resetear estado pressed
            this.Invalidate();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Maneja la entrada del foco al control
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnEnter(EventArgs e)
        {
            // Enter and Leave set the same flags as GotFocus and LostFocus. Setting them twice
            // gives the same state.
            isFocused = true;
            isHovered = true;
            this.Invalidate();
            base.OnEnter(e);
        }

        /// <summary>
        /// Maneja la salida del foco del control
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnLeave(EventArgs e)
        {
            isFocused = false;
            isHovered = false;
            isPressed = false;
            this.Invalidate();
            base.OnLeave(e);
        }

        /// <summary>
        /// Maneja el evento de tecla presionada
        /// </summary>
        /// <param name="e">Argumentos de la tecla</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only Space shows the pressed state. The base Button raises Click when Space is
            // released.
            if (e.KeyCode == Keys.Space)
            {
                // Simular efecto de pressed para espacio
                isHovered = true;
                isPressed = true;
                this.Invalidate();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Maneja el evento de tecla liberada
        /// </summary>
        /// <param name="e">Argumentos de la tecla</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Every key release repaints, but only Space clears pressed.
            if (e.KeyCode == Keys.Space)
            {
                // Resetear efecto pressed
                isPressed = false;
            }
            this.Invalidate();
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Maneja el evento de mouse encima
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            isHovered = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Maneja el evento de mouse presionado
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button shows the pressed state.
            if (e.Button == MouseButtons.Left)
            {
                isPressed = true;
                this.Invalidate();
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Maneja el evento de mouse liberado
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing any mouse button clears pressed.
            isPressed = false;
            this.Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Maneja el evento de mouse que sale del control
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // A focused button keeps its hover state after the mouse leaves.
            if (!isFocused)
            {
                isHovered = false;
            }
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Actualiza el control cuando cambia el estado habilitado
        /// </summary>
        /// <param name="e">Argumentos del evento</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.Invalidate();
        }
    }
}

/*
 * Models windowless controls that live inside a VirtualControlContainer and nest inside each
 * other. Each control keeps bounds relative to its Parent, plus focus, hover and press flags that
 * repaint it when they change, and it paints itself with GDI+ using theme colors chosen by that
 * state. Container-space bounds are worked out lazily from the parent chain and cached, and
 * changing ClientRectangle clears the cache for the whole subtree. The container routes mouse
 * input here, which updates the flags and raises MouseDown, MouseUp and Click through the
 * Component event list. A binding collection copies data-source values into control properties by
 * reflection and refreshes them on INotifyPropertyChanged.
 */
using FenreLor.Controls;
using FenreLor.Themes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using FenreLor.Layouts;
using FenreLor.Drawing;
using System.Linq;

namespace FenreLor.CanvasControls
{
    /// <summary>
    /// 虚拟控件
    /// </summary>
    public class VirtualControl : Component
    {
        #region property
        private VirtualControlBindingsCollection dataBindings;
        /// <summary>
        /// 绑定字段集合
        /// </summary>
        public VirtualControlBindingsCollection DataBindings
        {
            get
            {
                // Created on first read, so a control that is never bound carries no collection
                // until something asks for it; Dispose reads this property, so it creates an empty
                // collection there if none existed.
                if (dataBindings == null)
                    dataBindings =
                        new VirtualControlBindingsCollection(this);
                return dataBindings;
            }
        }

        private VirtualControlCollection virtualControls;
        /// <summary>
        /// 子虚拟控件
        /// </summary>
        public VirtualControlCollection VirtualControls
        {
            get
            {
                // This collection is created with a null owner; the Container setter later assigns
                // its Owner. It makes this control the Parent of the items added to it.
                if (virtualControls == null)
                    virtualControls =
                        new VirtualControlCollection(null) { Parent = this };
                return virtualControls;
            }
        }

        /// <summary>
        /// Named numeric values kept per control; the dictionary starts empty and is filled by
        /// whoever lays the control out.
        /// </summary>
        public Dictionary<string, float> LayoutDatas = new Dictionary<string, float>();

        /// <summary>
        /// 锚定方式
        /// </summary>
        public AnchorStyles Anchor { get; set; }

        /// <summary>
        /// 布局区域
        /// </summary>
        private Rectangle clientRectangle;
        /// <summary>
        /// 布局区域
        /// </summary>
        /// <value></value>
        public System.Drawing.Rectangle ClientRectangle
        {
            get { return this.clientRectangle; }
            set
            {
                // The container position of this control and of every descendant is derived from
                // this rectangle, so all of their caches are dropped together. While OnLayout
                // runs, runningLayout is true and the repaint is skipped, so an engine moving many
                // controls does not invalidate once per move.
                this.clientRectangle = value;
                this.clientRectangleInContainer = null;
                this.ResetChildRectanglesInContainer();
                if (!runningLayout)
                this.Invalidate();
            }
        }

        /// <summary>
        /// Null means the container position has not been computed since the last bounds change;
        /// the getter fills it on demand.
        /// </summary>
        private Rectangle? clientRectangleInContainer;
        /// <summary>
        /// 布局区域
        /// </summary>
        /// <value></value>
        public System.Drawing.Rectangle ClientRectangleInContainer
        {
            get
            {
                // Cached container-space bounds; the ClientRectangle setter clears this cache and
                // the caches of all nested children.
                if (clientRectangleInContainer.HasValue) return clientRectangleInContainer.Value;
                // With no Parent the offset is (0,0). Example: parent at (10,20) in the container and
                // this at (5,5) give (15,25) in the container.
                var clientPoint = (this.Parent?.ClientRectangleInContainer.Location) ?? new Point(0, 0);
                // Only the location is shifted by the parent's position; width and height are
                // copied unchanged from ClientRectangle.
                clientRectangleInContainer = new Rectangle(clientPoint.X + this.ClientRectangle.X, clientPoint.Y + this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Height); ;
                return clientRectangleInContainer.Value;
            }
        }

        /// <summary>
        /// Walks the whole subtree, not just direct children, because every descendant's cached
        /// position contains this control's offset. It reads the field rather than the
        /// VirtualControls property, so it never creates empty child collections on controls that
        /// have none.
        /// </summary>
        private void ResetChildRectanglesInContainer()
        {
            if (virtualControls == null) return;
            foreach (var item in virtualControls)
            {
                item.clientRectangleInContainer = null;
                item.ResetChildRectanglesInContainer();
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        /// <value></value>
        public System.Drawing.Point Location
        {
            get { return this.ClientRectangle.Location; }
            // Location and Size both rebuild the full rectangle through the ClientRectangle
            // setter, so they also clear the position caches and invalidate.
            set { this.ClientRectangle = new Rectangle(value, this.ClientRectangle.Size); }
        }

        /// <summary>
        /// 大小
        /// </summary>
        /// <value></value>
        public System.Drawing.Size Size
        {
            get { return this.ClientRectangle.Size; }
            set { this.ClientRectangle = new Rectangle(this.ClientRectangle.Location, value); }
        }

        /// <summary>
        /// 样式
        /// </summary>
        public string Style { get; set; }

        private bool isFocused;
        /// <summary>
        /// 获取焦点
        /// </summary>
        public bool IsFocused
        {
            get { return isFocused; }
            set
            {
                // A repaint happens only on a real change, so mouse events that set the same state
                // again cause no extra invalidation; IsHovered and IsPressed follow the same rule.
                if (!(isFocused == value))
                {
                    this.isFocused = value;
                    Invalidate();
                }
            }
        }

        private bool isHovered;
        /// <summary>
        /// 鼠标悬浮
        /// </summary>
        public bool IsHovered
        {
            get { return isHovered; }
            set
            {
                if (!(isHovered == value))
                {
                    isHovered = value;
                    Invalidate();
                }
            }
        }

        private bool isPressed;
        /// <summary>
        /// 鼠标点击
        /// </summary>
        public bool IsPressed
        {
            get { return isPressed; }
            set
            {
                if (!(isPressed == value))
                {
                    isPressed = value;
                    Invalidate();
                }
            }
        }

        private string text;
        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                // Unlike the state flags, Text, Icon and FullImage repaint on every assignment,
                // even when the new value equals the old one.
                text = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 字体
        /// </summary>
        public Font Font { get; set; }

        private Image icon;
        /// <summary>
        /// 图标
        /// </summary>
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
        /// 边框
        /// </summary>
        public Padding Border { get; set; }

        /// <summary>
        /// 边距
        /// </summary>
        public Padding Margin { get; set; }

        /// <summary>
        /// 内边距
        /// </summary>
        public Padding Padding { get; set; }

        /// <summary>
        /// 图标大小
        /// </summary>
        public Rectangle IconRectangle { get; set; }

        /// <summary>
        /// 外圆角
        /// </summary>
        public int Radius { get; set; }

        /// <summary>
        /// 边框虚线样式
        /// </summary>
        public DashStyle BorderDashStyle { get; set; } = DashStyle.Solid;

        /// <summary>
        /// 文本排列方式
        /// </summary>
        public ContentAlignment TextAlign { get; set; }

        /// <summary>
        /// 是否自动换行
        /// </summary>
        public bool WrapToLine { get; set; }

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// 填充图片附着方式
        /// </summary>
        public ImageLayout FullImageImageLayout { get; set; }

        private Image fullImage;
        /// <summary>
        /// 填充的图片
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

        private VirtualControlContainer container;

        /// <summary>
        /// 虚拟控件容器
        /// </summary>
        public VirtualControlContainer Container
        {
            get { return container; }
            set
            {
                // Keeps the child collection's Owner in step with this control's container.
                // Reading VirtualControls here creates the child collection if it did not exist
                // yet.
                container = value;
                this.VirtualControls.Owner = container;
            }
        }

        /// <summary>
        /// 父虚拟控件
        /// </summary>
        public VirtualControl Parent { get; set; }

        /// <summary>
        /// 刷新区域
        /// </summary>
        public void Invalidate()
        {
            // Nothing is repainted until the control has a Container. Container.Update first
            // processes the container's pending paint work, then the control's area is marked
            // invalid for the next paint.
            if (this.Container != null)
            {
                this.Container.Update();
                // The region passed is ClientRectangleInContainer, the area where the control is
                // drawn.
                this.Container.Invalidate(ClientRectangleInContainer);
            }
        }

        /// <summary>
        /// 鼠标是否在布局区域内
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool PointInClientRectangle(Point point)
        {
            // The hit test is done in container coordinates, so the point must be relative to the
            // container's client area, as mouse event locations are.
            return ClientRectangleInContainer.Contains(point);
        }

        /// <summary>
        /// 触发得到焦点
        /// </summary>
        /// <param name="e"></param>
        public void OnGotFocus(EventArgs e)
        {
            // Focus also sets the hovered state, and OnMouseLeave leaves it hovered for as long as
            // the control stays focused.
            this.IsFocused = true;
            this.IsHovered = true;
        }

        /// <summary>
        /// 触发失去焦点
        /// </summary>
        /// <param name="e"></param>
        public void OnLostFocus(EventArgs e)
        {
            // Losing focus clears all three flags, so a press that was in progress is cancelled
            // and the following mouse-up raises no Click.
            this.IsFocused = false;
            this.IsHovered = false;
            this.IsPressed = false;
        }

        /// <summary>
        /// 鼠标进入控件
        /// </summary>
        /// <param name="e"></param>
        public void OnMouseEnter(EventArgs e)
        {
            this.IsHovered = true;
        }

        /// <summary>
        /// Each event is stored in the Component.Events list under its own key object, and a lookup
        /// matches on the key's identity.
        /// </summary>
        private static readonly object EventMouseDown = new object();
        /// <summary>
        /// 鼠标按下
        /// </summary>
        public event System.Windows.Forms.MouseEventHandler MouseDown
        {
            add { Events.AddHandler(EventMouseDown, value); }
            remove { Events.RemoveHandler(EventMouseDown, value); }
        }

        /// <summary>
        /// 当鼠标按下时触发
        /// </summary>
        /// <param name="e"></param>
        public void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button focuses and presses the control; other buttons raise MouseDown
            // without changing focus or press state.
            if (e.Button == MouseButtons.Left)
            {
                this.OnGotFocus(e);
                this.IsPressed = true;
            }

            if (e != null) (Events[EventMouseDown] as MouseEventHandler)?.Invoke(this, e);
        }

        private static readonly object EventMouseUp = new object();
        /// <summary>
        /// 鼠标按下抬起
        /// </summary>
        public event MouseEventHandler MouseUp
        {
            add { Events.AddHandler(EventMouseUp, value); }
            remove { Events.RemoveHandler(EventMouseUp, value); }
        }

        /// <summary>
        /// 当鼠标按下抬起时触发
        /// </summary>
        /// <param name="e"></param>
        public void OnMouseUp(MouseEventArgs e)
        {
            // MouseUp handlers run before the Click check. Click fires only while the control is
            // still pressed, which needs an earlier left-button down on it that no focus loss has
            // cleared. The MouseEventArgs are passed on as the Click's EventArgs.
            if (e != null)
            {
                (Events[EventMouseUp] as MouseEventHandler)?.Invoke(this, e);
                if (this.IsPressed)
                {
                    (Events[EventClick] as EventHandler)?.Invoke(this, e);
                }
            }
            // The pressed flag is cleared in every case, including when e is null, so the control
            // never stays drawn as pressed after a release.
            this.IsPressed = false;
        }

        private static readonly object EventClick = new object();
        /// <summary>
        /// 点击
        /// </summary>
        public event EventHandler Click
        {
            add { Events.AddHandler(EventClick, value); }
            remove { Events.RemoveHandler(EventClick, value); }
        }

        /// <summary>
        /// 触发布局事件
        /// </summary>
        /// <param name="levent"></param>
        public void OnLayout(LayoutEventArgs levent)
        {
            try
            {
                // The flag stops the ClientRectangle setter from invalidating while the engine
                // moves controls, and the finally block resets it even if the engine throws.
                this.runningLayout = true;
                if (this.LayoutEngine != null)
                {
                    // InitLayout runs once per control, on the first layout that has an engine
                    // set. The flag stays true afterwards, so assigning a different LayoutEngine
                    // later does not initialise the new engine.
                    if (!this.initLayoutEngine)
                    {
                        this.LayoutEngine.InitLayout(this, System.Windows.Forms.BoundsSpecified.All);
                        this.initLayoutEngine = true;
                    }
                    LayoutEngine.Layout(this, levent);
                }
                // Children lay out after this control's engine has placed them, depth first, and
                // this control's runningLayout stays true throughout their passes.
                foreach (var item in this.VirtualControls)
                {
                    item.OnLayout(levent);
                }
            }
            finally {
                this.runningLayout = false;
            }
           
        }

        /// <summary>
        /// 鼠标离开时
        /// </summary>
        /// <param name="e"></param>
        public void OnMouseLeave(EventArgs e)
        {
            // A focused control keeps its hover look after the pointer leaves; the hover is
            // cleared only when focus is lost.
            if (!this.IsFocused)
            {
                this.IsHovered = false;
            }
        }

        /// <summary>
        /// 鼠标移动时
        /// </summary>
        /// <param name="e"></param>
        public void OnMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>
        /// 重绘背景
        /// </summary>
        /// <param name="e"></param>
        protected void OnPaintBackground(PaintEventArgs e)
        {
            // Any exception from the theme lookup or from drawing is swallowed, so a failing
            // background never stops OnPaint from drawing the foreground.
            try
            {
                // The hovered branch reads the same key as the default, so the background changes
                // only when the control is pressed while hovered or when it is disabled. A pressed
                // control that is not hovered uses the default color, and white is the fallback
                // for missing theme entries.
                var backcolor = ThemeManager.GetColor("BackColor", Style, Color.White);
                if (this.IsHovered && !this.IsPressed && Enabled)
                {
                    backcolor = ThemeManager.GetColor("BackColor", Style, Color.White);
                }
                else if (this.IsHovered && this.IsPressed && Enabled)
                {
                    backcolor = ThemeManager.GetColor("BackColor.Press", Style, Color.White);
                }
                else if (!Enabled)
                {
                    backcolor = ThemeManager.GetColor("BackColor.Disabled", Style, Color.White);
                }
                // The background is filled only when the theme color is fully opaque, so any
                // translucent color, including Color.Transparent, leaves the container's own
                // painting visible underneath.
                if (backcolor.A == 255)
                {
                    if (this.Radius > 0)
                    {
                        // The radius is applied inside GetRoundRectangle.
                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        FillRoundRectangle(e.Graphics, this.ClientRectangleInContainer, backcolor, Radius);
                    }
                    else
                    {
                        using (SolidBrush brush = new SolidBrush(backcolor))
                        {
                            e.Graphics.FillRectangle(brush, this.ClientRectangleInContainer);
                        }
                    }
                }
                // The image is drawn over the fill, with the container-space bounds used as both
                // layout bounds and clip. Tile therefore covers the whole area, and the other
                // layouts are cropped or squeezed to it.
                if (this.FullImage != null)
                {
                    this.DrawImage(e.Graphics, this.FullImage, FullImageImageLayout, this.ClientRectangleInContainer, this.ClientRectangleInContainer);
                }
            }
            catch
            {

            }
        }

        private void FillRoundRectangle(Graphics g, Rectangle rectangle, Color backColor, int r)
        {
            // The width and height are reduced by one so that the path's right and bottom edges
            // land on the last column and row inside the bounds. For example, bounds (0,0,100,40)
            // give a path spanning x 0 to 99 and y 0 to 39.
            rectangle = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
            Brush b = new SolidBrush(backColor);
            g.FillPath(b, GetRoundRectangle(rectangle, r));
        }

        private GraphicsPath GetRoundRectangle(Rectangle rectangle, int r)
        {
            // Builds one connected outline clockwise from the top edge: straight sides inset by r
            // at each end, joined by quarter arcs drawn in 2r by 2r boxes at the corners. Angles
            // are in degrees, clockwise from the positive x axis. For example, rectangle
            // (0,0,99,39) with r 5 gives a top line from x 5 to 94 and a top-right arc in box
            // (89,0,10,10) sweeping from 270 to 360.
            int l = 2 * r;
            GraphicsPath gp = new GraphicsPath();
            gp.AddLine(new Point(rectangle.X + r, rectangle.Y), new Point(rectangle.Right - r, rectangle.Y));
            gp.AddArc(new Rectangle(rectangle.Right - l, rectangle.Y, l, l), 270, 90);
            gp.AddLine(new Point(rectangle.Right, rectangle.Y + r), new Point(rectangle.Right, rectangle.Bottom - r));
            gp.AddArc(new Rectangle(rectangle.Right - l, rectangle.Bottom - l, l, l), 0, 90);
            gp.AddLine(new Point(rectangle.Right - r, rectangle.Bottom), new Point(rectangle.X + r, rectangle.Bottom));
            gp.AddArc(new Rectangle(rectangle.X, rectangle.Bottom - l, l, l), 90, 90);
            gp.AddLine(new Point(rectangle.X, rectangle.Bottom - r), new Point(rectangle.X, rectangle.Y + r));
            gp.AddArc(new Rectangle(rectangle.X, rectangle.Y, l, l), 180, 90);
            return gp;
        }

        /// <summary>
        /// 重绘控件
        /// </summary>
        /// <param name="e"></param>
        public void OnPaint(PaintEventArgs e)
        {
            // The background goes first so that borders, text, icon and focus rectangle are drawn
            // over the fill.
            this.OnPaintBackground(e);
            this.OnPaintForeground(e);
        }

        /// <summary>
        /// 重绘前景
        /// </summary>
        /// <param name="e"></param>
        private void OnPaintForeground(PaintEventArgs e)
        {
            Color bordercolor;
            Color textcolor;
            // The hovered branch and the default branch use the same keys, so border and text
            // colors change only when the control is pressed while hovered or when it is disabled.
            // Black is the fallback for missing theme entries.
            if (this.IsHovered && !this.IsPressed && Enabled)
            {
                bordercolor = ThemeManager.GetColor("BorderColor", Style, Color.Black);
                textcolor = ThemeManager.GetColor("ForeColor", Style, Color.Black);
            }
            else if (this.IsHovered && this.IsPressed && Enabled)
            {
                bordercolor = ThemeManager.GetColor("BorderColor.Press", Style, Color.Black);
                textcolor = ThemeManager.GetColor("ForeColor.Press", Style, Color.Black);
            }
            else if (!Enabled)
            {
                bordercolor = ThemeManager.GetColor("BorderColor.Disabled", Style, Color.Black);
                textcolor = ThemeManager.GetColor("ForeColor.Disabled", Style, Color.Black);
            }
            else
            {
                bordercolor = ThemeManager.GetColor("BorderColor", Style, Color.Black);
                textcolor = ThemeManager.GetColor("ForeColor", Style, Color.Black);
            }
            using (Pen pen = new Pen(bordercolor))
            {
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                int height = this.Size.Height;
                int width = this.Size.Width;
                pen.DashStyle = this.BorderDashStyle;
                // With no radius, each side is a straight line drawn only when its Border width is
                // positive, and that width becomes the pen width. The lines run from the container
                // X and Y to X plus Width and Y plus Height.
                if (this.Border.Top > 0&&Radius<=0)
                {
                    pen.Width = this.Border.Top;
                    e.Graphics.DrawLine(pen, this.ClientRectangleInContainer.X, this.ClientRectangleInContainer.Y, this.ClientRectangleInContainer.X + this.Size.Width, this.ClientRectangleInContainer.Y);
                }
                else if (Radius > 0)
                {
                    pen.Width = this.Border.Top;
                    e.Graphics.DrawLine(pen, this.ClientRectangleInContainer.X + Radius, this.ClientRectangleInContainer.Y, this.ClientRectangleInContainer.X + this.Size.Width - Radius, this.ClientRectangleInContainer.Y);
                }
                if (this.Border.Bottom > 0 && Radius <=0)
                {
                    pen.Width = this.Border.Bottom;
                    e.Graphics.DrawLine(pen, this.ClientRectangleInContainer.X, this.ClientRectangleInContainer.Y + height, this.ClientRectangleInContainer.X + this.Size.Width, this.ClientRectangleInContainer.Y + height);
                }
                else if (Radius > 0)
                {
                    pen.Width = this.Border.Top;
                    e.Graphics.DrawLine(pen, this.ClientRectangleInContainer.X + Radius, this.ClientRectangleInContainer.Y + height, this.ClientRectangleInContainer.X + this.Size.Width - Radius, this.ClientRectangleInContainer.Y + height);
                }

                if (this.Border.Left > 0 && Radius <= 0)
                {
                    pen.Width = this.Border.Left;
                    e.Graphics.DrawLine(pen, this.ClientRectangleInContainer.X, this.ClientRectangleInContainer.Y, this.ClientRectangleInContainer.X, this.ClientRectangleInContainer.Y + height);
                }
                else if (Radius > 0)
                {
                    // The left side draws the bottom-left arc (90 to 180 degrees), the vertical
                    // line between the arcs, and then the top-left arc (180 to 270). For example,
                    // Radius 4 and height 30 at container Y 10 give 8 by 8 arc boxes at Y 32 and Y
                    // 10 and a line from Y 36 to Y 14.
                    pen.Width = this.Border.Left;
                    int diameter = this.Radius * 2;

                    e.Graphics.DrawArc(pen, new Rectangle() { X = this.ClientRectangleInContainer.X, Y = this.ClientRectangleInContainer.Y + height - diameter, Width = diameter, Height = diameter }, 90, 90);
                    e.Graphics.DrawLine(pen, new Point() { X = this.ClientRectangleInContainer.X, Y = this.ClientRectangleInContainer.Y + height - Radius },new Point() { X = this.ClientRectangleInContainer.X, Y = this.ClientRectangleInContainer.Y + Radius });
                    e.Graphics.DrawArc(pen, new Rectangle() { X = this.ClientRectangleInContainer.X, Y = this.ClientRectangleInContainer.Y, Width = diameter, Height = diameter }, 180, 90);
                }
                if (this.Border.Right > 0 && Radius <= 0)
                {
                    pen.Width = this.Border.Right;
                    e.Graphics.DrawLine(pen, this.ClientRectangleInContainer.X + width, this.ClientRectangleInContainer.Y, this.ClientRectangleInContainer.X + width, this.ClientRectangleInContainer.Y + height);
                }
                else if (Radius > 0)
                {
                    // The right side mirrors the left: the top-right arc sweeps from 270 to 360
                    // degrees and the bottom-right arc from 0 to 90, joined by a vertical line at
                    // X plus width.
                    pen.Width = this.Border.Right;
                    int diameter = this.Radius * 2;
                    e.Graphics.DrawArc(pen, new Rectangle() { X = this.ClientRectangleInContainer.X + width - diameter, Y = this.ClientRectangleInContainer.Y, Width = diameter, Height = diameter }, 270, 90);
                    e.Graphics.DrawLine(pen, new Point() { X = this.ClientRectangleInContainer.X + width, Y = this.ClientRectangleInContainer.Y + Radius }, new Point() { X = this.ClientRectangleInContainer.X + width, Y = this.ClientRectangleInContainer.Y + height - Radius });
                    e.Graphics.DrawArc(pen, new Rectangle() { X = this.ClientRectangleInContainer.X + width - diameter, Y = this.ClientRectangleInContainer.Y + height - diameter, Width = diameter, Height = diameter }, 0, 90);
                }

            }
            // The text area is the container bounds minus Border and Padding on each side. For
            // example, bounds of 100 by 40 with a border of 1 and padding of 4 all round give a 90
            // by 30 area starting 5 pixels in.
            Rectangle rectangle = new Rectangle()
            {
                X = this.Padding.Left + this.Border.Left + this.ClientRectangleInContainer.X,
                Y = this.Padding.Top + this.Border.Top + this.ClientRectangleInContainer.Y,
                Width = this.ClientRectangleInContainer.Width - this.Padding.Left - this.Padding.Right - this.Border.Left - this.Border.Right,
                Height = this.ClientRectangleInContainer.Height - this.Padding.Top - this.Padding.Bottom - this.Border.Top - this.Border.Bottom
            };
            // Text is drawn with GDI TextRenderer, and its alignment and wrapping flags are
            // derived from TextAlign and WrapToLine.
            TextRenderer.DrawText(e.Graphics, this.Text, MetroFonts.Control(this.Font), rectangle, textcolor, MetroPaint.GetTextFormatFlags(this.TextAlign, this.WrapToLine));
            if (this.Icon != null)
            {
                int iconHeight, iconWidth;
                // If reading the image size throws, painting stops here, so neither the icon nor
                // the focus rectangle is drawn for this paint.
                try
                {
                    iconHeight = this.Icon.Height;
                    iconWidth = this.Icon.Width;
                }
                catch
                {
                    return;
                }
                var rectangleResult = this.IconRectangle;
                // An all-zero IconRectangle is replaced on first paint with the icon's own size,
                // placed just inside the top-left border. This is written back to the property, so
                // later paints reuse it. IconRectangle is relative to the control and is shifted
                // by the container position when drawn.
                if(rectangleResult.Equals(new Rectangle()))
                {
                    this.IconRectangle = new Rectangle()
                    {
                        X = this.Border.Left,
                        Y = this.Border.Top,
                        Width = iconWidth,
                        Height = iconHeight
                    };
                }
                e.Graphics.DrawImage(this.Icon, new Rectangle()
                {
                    X = this.IconRectangle.X + this.ClientRectangleInContainer.X,
                    Y = this.IconRectangle.Y + this.ClientRectangleInContainer.Y,
                    Width = this.IconRectangle.Width,
                    Height = this.IconRectangle.Height
                });
            }
            // The focus rectangle is drawn last, over the text and icon, along the control's
            // container bounds.
            if (this.IsFocused) ControlPaint.DrawFocusRectangle(e.Graphics, this.ClientRectangleInContainer);
        }

        private bool runningLayout=false;
        private bool initLayoutEngine=false;
        #endregion

        #region engine
        /// <summary>
        /// 布局模式
        /// </summary>
        public IControlLayout LayoutEngine { get; set; }
        #endregion

        /// <summary>
        /// 控件名称
        /// </summary>
        public string Name { get; set; }

        #region dispose
        /// <summary>
        /// Disposing the bindings unsubscribes them from data-source change notifications before
        /// the base Component disposes. This happens for both values of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.DataBindings.Dispose();
            this.dataBindings = null;
            base.Dispose(disposing);
        }

        public void DrawImage(Graphics g, Image image, ImageLayout backgroundImageLayout, Rectangle bounds, Rectangle clipRect)
        {
            // The shorter overloads default to no scroll offset and left-to-right layout.
            this.DrawImage(g, image, backgroundImageLayout, bounds, clipRect, Point.Empty);
        }

        public void DrawImage(Graphics g, Image image, ImageLayout backgroundImageLayout, Rectangle bounds, Rectangle clipRect, Point scrollOffset)
        {
            this.DrawImage(g, image, backgroundImageLayout, bounds, clipRect, scrollOffset, RightToLeft.No);
        }

        public void DrawImage(Graphics g, Image image, ImageLayout backgroundImageLayout, Rectangle bounds, Rectangle clipRect, Point scrollOffset, RightToLeft rightToLeft)
        {
            // A null Graphics throws, while a null image simply draws nothing. Tile fills clipRect
            // with a repeating texture brush, shifted by scrollOffset when one is given. Every
            // other layout first computes a target rectangle with CalculateImageRectangle and then
            // fits it against clipRect.
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }

            if (image == null)
                return;

            if (backgroundImageLayout == ImageLayout.Tile)
            {
                using (TextureBrush backgroundImageBrush = new TextureBrush(image, WrapMode.Tile))
                {
                    if (scrollOffset != Point.Empty)
                    {
                        Matrix transform = backgroundImageBrush.Transform;
                        transform.Translate((float)scrollOffset.X, (float)scrollOffset.Y);
                        backgroundImageBrush.Transform = transform;
                    }
                    g.FillRectangle(backgroundImageBrush, clipRect);
                }
            }
            else
            {
                Rectangle drawImageRect = CalculateImageRectangle(bounds, image, backgroundImageLayout);

                // Right-to-left affects only layout None: the image is pushed so that its right
                // edge lines up with clipRect's width.
                if ((rightToLeft == RightToLeft.Yes) && (backgroundImageLayout == ImageLayout.None))
                {
                    drawImageRect.X += clipRect.Width - drawImageRect.Width;
                }

                // When the target lies fully inside clipRect, the whole image is scaled into it;
                // otherwise each layout handles the overflow its own way.
                if (!clipRect.Contains(drawImageRect))
                {
                    // Stretch and Zoom draw the whole image into the clipped rectangle, so the
                    // picture is squeezed into the visible area rather than cropped.
                    if (backgroundImageLayout == ImageLayout.Stretch || backgroundImageLayout == ImageLayout.Zoom)
                    {
                        drawImageRect.Intersect(clipRect);
                        g.DrawImage(image, drawImageRect);
                    }
                    else if (backgroundImageLayout == ImageLayout.None)
                    {
                        // With layout None the rectangle is moved by the clip location relative to
                        // the bounds and the source is taken from the top-left corner of the image.
                        drawImageRect.Offset(clipRect.X - bounds.X, clipRect.Y - bounds.Y);
                        Rectangle newImageRect = drawImageRect;
                        newImageRect.Intersect(clipRect);
                        // The source rectangle has the same size as the visible target and is read
                        // with GraphicsUnit.Pixel, so the image is drawn at one image pixel per
                        // screen pixel.
                        Rectangle newClipRect = new Rectangle(Point.Empty, newImageRect.Size);

                        g.DrawImage(image, newImageRect, newClipRect.X, newClipRect.Y, newClipRect.Width, newClipRect.Height, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        // Only Center reaches this branch. The source starts as far into the image
                        // as the visible part starts inside the target. For example, a target at x
                        // -20 clipped at x 0 reads the image from x 20, at one image pixel per
                        // screen pixel.
                        Rectangle newImageRect = drawImageRect;
                        newImageRect.Intersect(clipRect);
                        Point newClipPoint = new Point(newImageRect.X - drawImageRect.X, newImageRect.Y - drawImageRect.Y);
                        Rectangle newClipRect = new Rectangle(newClipPoint, newImageRect.Size);
                        g.DrawImage(image, newImageRect, newClipRect.X, newClipRect.Y, newClipRect.Width, newClipRect.Height, GraphicsUnit.Pixel);
                    }
                }
                else
                {
                    ImageAttributes imageAttributes = new ImageAttributes();
                    // TileFlipXY makes samples taken just past the image edge mirror back into the
                    // image while it is scaled, instead of reading outside it. The attributes are
                    // disposed right after the draw.
                    imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                    g.DrawImage(image, drawImageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
                    imageAttributes.Dispose();
                }
            }
        }

        /// <summary>
        /// 计算图片布局
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="backgroundImage"></param>
        /// <param name="imageLayout"></param>
        /// <returns></returns>
        public Rectangle CalculateImageRectangle(Rectangle bounds, Image backgroundImage, ImageLayout imageLayout)
        {
            // The result starts as bounds, so Tile, a null image or any unhandled layout return
            // bounds unchanged. Each case adjusts only the size and, for Center and Zoom, the
            // position.
            Rectangle result = bounds;

            if (backgroundImage != null)
            {
                switch (imageLayout)
                {
                    case ImageLayout.Stretch:
                        result.Size = bounds.Size;
                        break;

                    case ImageLayout.None:
                        result.Size = backgroundImage.Size;
                        break;
                    // The image keeps its own size and is centered on each axis where bounds are
                    // larger. For example, bounds of 200 by 100 and an image of 50 by 40 move it
                    // by (75,30). On an axis where the image is larger, it stays at the bounds'
                    // start and overflows.
                    case ImageLayout.Center:
                        result.Size = backgroundImage.Size;
                        Size boundsSize = bounds.Size;
                        if (boundsSize.Width > result.Width)
                        {
                            result.X += (boundsSize.Width - result.Width) / 2;
                        }
                        if (boundsSize.Height > result.Height)
                        {
                            result.Y += (boundsSize.Height - result.Height) / 2;
                        }
                        break;
                    case ImageLayout.Zoom:
                        // Zoom scales by the smaller of the width and height ratios, rounds the
                        // scaled side to the nearest pixel, and centers along that axis. For
                        // example, bounds of 200 by 100 and an image of 400 by 100 give ratios 0.5
                        // and 1, so height becomes 50 and Y moves down 25. Centering is skipped
                        // when the bounds start at a negative coordinate.
                        Size imageSize = backgroundImage.Size;
                        float ratioWidth = (float)bounds.Width / (float)imageSize.Width;
                        float ratioHeight = (float)bounds.Height / (float)imageSize.Height;
                        if (ratioWidth < ratioHeight)
                        {
                            // width is the constraining dimension
                            result.Width = bounds.Width;
                            result.Height = (int)(imageSize.Height * ratioWidth + 0.5);
                            if (bounds.Y >= 0)
                            {
                                result.Y += (bounds.Height - result.Height) / 2;
                            }
                        }
                        else
                        {
                            // height is the constraining dimension
                            result.Height = bounds.Height;
                            result.Width = (int)(imageSize.Width * ratioHeight + 0.5);
                            if (bounds.X >= 0)
                            {
                                result.X += (bounds.Width - result.Width) / 2;
                            }
                        }
                        break;
                }
            }
            return result;
        }
        #endregion
    }


    /// <summary>
    /// 绑定字段集合
    /// </summary>
    public class VirtualControlBindingsCollection : IDisposable
    {
        /// <summary>
        /// 虚拟控件
        /// </summary>
        public VirtualControl Control { get; private set; }

        /// <summary>
        /// The control's property descriptors are read once here and shared by every binding this
        /// collection creates.
        /// </summary>
        private PropertyDescriptorCollection ControlProperties { get; set; }

        private List<BindingToObject> bindings = new List<BindingToObject>();

        public VirtualControlBindingsCollection(VirtualControl control)
        {
            this.Control = control;
            this.ControlProperties =
                TypeDescriptor.GetProperties(control);
        }

        /// <summary>
        /// 创建字段集合
        /// </summary>
        /// <param name="binding"></param>
        public void Add(System.Windows.Forms.Binding binding)
        {
            // Each Add pushes the current source value into the control immediately and subscribes
            // to change notifications. Adding the same binding twice creates two independent
            // subscriptions.
            this.bindings.Add(new BindingToObject(binding, this.Control, this.ControlProperties));
        }

        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        /// <summary>
        /// disposedValue makes repeated calls do nothing. Bindings are disposed only on the
        /// disposing path, but the list is dropped either way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var item in this.bindings)
                    {
                        item.Dispose();
                    }
                }
                this.bindings = null;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }

    /// <summary>
    /// Ties one WinForms Binding to a virtual control: the source's bound field is copied into the
    /// named control property on construction and again whenever the source raises PropertyChanged
    /// for that field.
    /// </summary>
    public class BindingToObject : IDisposable
    {
        /// <summary>
        /// Property descriptors are cached per data-source type, shared by all instances and
        /// guarded by syncstate; entries are never removed.
        /// </summary>
        private static readonly Dictionary<Type, PropertyDescriptorCollection> typeCaches = new Dictionary<Type, PropertyDescriptorCollection>();
        private static readonly object syncstate = new object();
        private PropertyDescriptorCollection ControlProperties { get; set; }
        /// <summary>
        /// 虚拟控件
        /// </summary>
        public VirtualControl Control { get; private set; }

        private PropertyDescriptor PropertyDescriptor { get; set; }

        /// <summary>
        /// 绑定字段
        /// </summary>
        public Binding Owner { get; private set; }

        public BindingToObject(Binding binding, VirtualControl control, PropertyDescriptorCollection controlProperties)
        {
            Owner = binding;
            Control = control;
            ControlProperties = controlProperties;
            // The data source must not be null, because its runtime type is the cache key.
            var type = binding.DataSource.GetType();
            PropertyDescriptorCollection propertydescriptors;
            lock (syncstate)
            {
                if (!typeCaches.TryGetValue(type, out propertydescriptors))
                {
                    propertydescriptors =
                        TypeDescriptor.GetProperties(binding.DataSource);
                    typeCaches[type] = propertydescriptors;
                }
            }
            // The field is looked up case-sensitively. If it is not found, PropertyDescriptor
            // stays null and every update falls back to the binding's NullValue.
            PropertyDescriptor =
                propertydescriptors.Find(binding.BindingMemberInfo.BindingField, false);
            SetPropertyToControl(Owner);
        }



        private void SetPropertyToControl(Binding binding)
        {
            INotifyPropertyChanged notifyObject = binding.DataSource as INotifyPropertyChanged;
            if(notifyObject != null)
            {
                // Subscribing with an instance handler means the data source keeps this object
                // reachable until Dispose unsubscribes it.
                notifyObject.PropertyChanged += NotifyObject_PropertyChanged;
            }
            this.UpdateControlData(binding);
        }

        private void RemovePropertyFromControl(Binding binding)
        {
            INotifyPropertyChanged notifyObject = binding.DataSource as INotifyPropertyChanged;
            if (notifyObject != null)
            {
                notifyObject.PropertyChanged -= NotifyObject_PropertyChanged;
            }

        }

        private void NotifyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.Owner == null) return;
            // Only a notification whose name equals the bound field, compared ordinally, refreshes
            // the control; null or empty names are ignored. After disposal Owner is null, so a
            // late notification returns at once.
            if (!String.Equals(Owner.BindingMemberInfo.BindingField, e.PropertyName)) return;
            UpdateControlData(this.Owner);
        }

        /// <summary>
        /// 数据源刷新到控件上
        /// </summary>
        /// <param name="binding"></param>
        private void UpdateControlData(Binding binding)
        {
            if (binding == null || this.ControlProperties == null) return;
            // The control property is looked up ignoring case.
            var controlpropertydescriptor =
                this.ControlProperties.Find(binding.PropertyName, true);
            object value = this.PropertyDescriptor?.GetValue(binding.DataSource);
            if (value == null)
            {
                value = binding.NullValue;
            }

            // Formatting applies only when it is enabled, the value is IFormattable and a format
            // string is set. For example, 3.5 with format F2 and an invariant FormatInfo becomes
            // 3.50. Otherwise, a control property of type string receives value.ToString().
            if (binding.FormattingEnabled && value != null && value is IFormattable && !string.IsNullOrEmpty(binding.FormatString))
            {
                IFormattable formattable = value as IFormattable;
                value =
                    formattable.ToString(
                        binding.FormatString,
                        binding.FormatInfo);
            }
            else if (controlpropertydescriptor.PropertyType.FullName == "System.String")
            {
                value = value != null ? value.ToString() : null;
            }
            // For non-string properties, an unformatted value is passed as it is, so it must
            // already be assignable to the property's type.
            controlpropertydescriptor.SetValue(this.Control, value);
        }

        #region IDisposable Support
        private bool disposedValue = false; // 要检测冗余调用

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Unsubscribing happens only on the disposing path. On the other path the
                    // handler stays attached, but it returns early because Owner is cleared below.
                    this.RemovePropertyFromControl(this.Owner);
                }

                this.Owner = null;
                this.ControlProperties = null;
                this.Control = null;
                this.PropertyDescriptor = null;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}

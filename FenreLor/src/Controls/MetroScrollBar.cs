/*
 * Draws and drives a themed scroll bar whose thumb size and position are worked out on every paint
 * from the track length, the range and LargeChange. The range setters keep Minimum no greater than
 * Maximum and re-clamp the value. Every mouse handler converts a pointer position or wheel notch
 * into a value and passes it to ScrollTo, which clamps it and raises Scroll. A drag is tracked
 * across calls: mouse down records isDragging and the grab offset, mouse move uses them, and mouse
 * up ends the drag.
 */
namespace FenreLor.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using FenreLor.Themes;
    using FenreLor.Interfaces;

    /// <summary>
    /// Themed scroll bar with the numbers of a WinForms ScrollBar: the thumb covers
    /// LargeChange/(Maximum-Minimum+1) of the track and Value runs from Minimum to
    /// Maximum-LargeChange+1. Setters clamp instead of throwing. Value set from code repaints
    /// only; dragging the thumb, clicking the track and the mouse wheel raise Scroll.
    /// </summary>
    [DefaultEvent("Scroll")]
    public class MetroScrollBar : Control, IMetroControl
    {
        /// <summary>
        /// Style key handed to ThemeManager.GetColor for the track and thumb colours.
        /// </summary>
        private string controlStyle = "ScrollBar";
        private MetroScrollOrientation orientation = MetroScrollOrientation.Vertical;
        private int scrollbarSize = 10;
        private int minimum = 0;
        private int maximum = 100;
        private int largeChange = 10;
        private int smallChange = 1;
        private int curValue = 0;
        private bool isDragging = false;
        /// <summary>
        /// Distance from the thumb's start to the point where it was grabbed, so the thumb keeps
        /// that offset under the pointer while dragging.
        /// </summary>
        private int dragOffset;

        public event ScrollEventHandler Scroll;

        [Category("Metro Appearance"), DefaultValue("ScrollBar")]
        public string Style
        {
            get { return controlStyle; }
            set { controlStyle = value; Invalidate(); }
        }

        [Browsable(false), Category("Metro Behaviour"), DefaultValue(false)]
        public bool UseSelectable
        {
            get { return this.GetStyle(ControlStyles.Selectable); }
            set { this.SetStyle(ControlStyles.Selectable, value); }
        }

        /// <summary>
        /// Paints the track in the style's BackColor; otherwise the track takes the control's
        /// BackColor.
        /// </summary>
        [Category("Metro Appearance"), DefaultValue(false)]
        public bool UseBarColor { get; set; }

        [DefaultValue(10)]
        public int MouseWheelBarPartitions { get; set; } = 10;

        [Category("Metro Appearance"), DefaultValue(MetroScrollOrientation.Vertical)]
        public MetroScrollOrientation Orientation
        {
            get { return orientation; }
            set { orientation = value; SetThickness(); }
        }

        /// <summary>
        /// Thickness of the bar: the width of a vertical bar, the height of a horizontal one.
        /// </summary>
        [Category("Metro Appearance"), DefaultValue(10)]
        public int ScrollbarSize
        {
            get { return scrollbarSize; }
            set { scrollbarSize = value; SetThickness(); }
        }

        [DefaultValue(0)]
        public int Minimum
        {
            get { return minimum; }
            // Raising Minimum past Maximum drags Maximum along, and then the value is clamped
            // again; with LargeChange 10 and value 50, setting Minimum to 120 makes both Maximum
            // and the value 120.
            set { minimum = value; if (maximum < minimum) maximum = minimum; Value = curValue; }
        }

        [DefaultValue(100)]
        public int Maximum
        {
            get { return maximum; }
            // For example, with Minimum 0 and LargeChange 10, lowering Maximum to 50 pulls a value
            // of 80 down to 41.
            set { maximum = value; if (minimum > maximum) minimum = maximum; Value = curValue; }
        }

        [DefaultValue(10)]
        public int LargeChange
        {
            get { return largeChange; }
            // Zero or negative sizes become 1.
            set { largeChange = Math.Max(1, value); Value = curValue; }
        }

        [DefaultValue(1)]
        public int SmallChange
        {
            get { return smallChange; }
            set { smallChange = Math.Max(1, value); }
        }

        [DefaultValue(0)]
        public int Value
        {
            get { return curValue; }
            set { curValue = Clamp(value); Invalidate(); }
        }

        public MetroScrollBar()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Only the width is set, matching the default vertical orientation.
            this.Width = scrollbarSize;
        }

        private void SetThickness()
        {
            if (orientation == MetroScrollOrientation.Vertical)
                this.Width = scrollbarSize;
            else
                this.Height = scrollbarSize;
            Invalidate();
        }

        private int Clamp(int value)
        {
            // The allowed range is Minimum to Maximum-LargeChange+1, but never below Minimum; with
            // 0..100 and LargeChange 10 values run from 0 to 91, and with LargeChange 200 only 0
            // is allowed.
            return Math.Max(minimum, Math.Min(Math.Max(minimum, maximum - largeChange + 1), value));
        }

        private int TrackLength
        {
            get { return orientation == MetroScrollOrientation.Vertical ? Height : Width; }
        }

        private int ThumbLength
        {
            // Gives a proportional length, at least scrollbarSize and at most the track, computed
            // in long to avoid overflow; a track of 200, LargeChange 10 and range 0..100 give
            // 200*10/101 = 19.
            get { return Math.Min(TrackLength, Math.Max(scrollbarSize, (int)((long)TrackLength * largeChange / (maximum - minimum + 1)))); }
        }

        /// <summary>
        /// Start of the thumb on the track. For example, track 200, thumb 50 and values 0..150 put
        /// value 75 at 75.
        /// </summary>
        private int ThumbPosition
        {
            get
            {
                // Clamp(int.MaxValue) is the highest reachable value; when it equals Minimum, the
                // thumb stays at the start and the division is skipped.
                int range = Clamp(int.MaxValue) - minimum;
                return range <= 0 ? 0 : (int)((long)(TrackLength - ThumbLength) * (curValue - minimum) / range);
            }
        }

        private Rectangle ThumbRectangle
        {
            get
            {
                return orientation == MetroScrollOrientation.Vertical
                    ? new Rectangle(0, ThumbPosition, Width, ThumbLength)
                    : new Rectangle(ThumbPosition, 0, ThumbLength, Height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(UseBarColor ? ThemeManager.GetColor("BackColor", Style, BackColor) : BackColor);
            // While dragging, the thumb switches to the ForeColor.Press colour key.
            using (SolidBrush thumb = new SolidBrush(ThemeManager.GetColor(isDragging ? "ForeColor.Press" : "ForeColor", Style, ForeColor)))
            {
                e.Graphics.FillRectangle(thumb, ThumbRectangle);
            }
        }

        /// <summary>
        /// Sets the value from user input and raises Scroll with the old and new value.
        /// </summary>
        private void ScrollTo(int value, ScrollEventType type)
        {
            // The old value is taken before clamping, and Scroll is raised even when the clamped
            // value did not change, such as when paging at an end.
            int oldValue = curValue;
            Value = value;
            if (Scroll != null)
                Scroll(this, new ScrollEventArgs(type, oldValue, curValue, orientation == MetroScrollOrientation.Vertical ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll));
        }

        private int PositionOf(MouseEventArgs e)
        {
            return orientation == MetroScrollOrientation.Vertical ? e.Y : e.X;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A press on the thumb starts a drag; a press elsewhere on the track pages one
                // LargeChange toward the pointer, once per press.
                if (ThumbRectangle.Contains(e.Location))
                {
                    isDragging = true;
                    dragOffset = PositionOf(e) - ThumbPosition;
                    Invalidate();
                }
                else if (PositionOf(e) < ThumbPosition)
                    ScrollTo(curValue - largeChange, ScrollEventType.LargeDecrement);
                else
                    ScrollTo(curValue + largeChange, ScrollEventType.LargeIncrement);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // When the thumb fills the track there is no room to drag, which also keeps the
            // division below from dividing by zero.
            int free = TrackLength - ThumbLength;
            // This is the inverse of ThumbPosition: track 200, thumb 50, values 0..150, grab
            // offset 10 and pointer at 85 give 0 + 75*150/150 = 75. Positions off the track are
            // clamped by Value.
            if (isDragging && free > 0)
                ScrollTo(minimum + (int)((long)(PositionOf(e) - dragOffset) * (Clamp(int.MaxValue) - minimum) / free), ScrollEventType.ThumbTrack);
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (isDragging)
            {
                isDragging = false;
                // Ending a drag raises one ThumbPosition event whose old and new values are both
                // the final value.
                ScrollTo(curValue, ScrollEventType.ThumbPosition);
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// One wheel notch moves (Maximum-Minimum)/MouseWheelBarPartitions, up for a positive
        /// delta.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // For example, range 0..100 with 10 partitions steps by 10; a partition count of zero
            // is treated as 1, and a range smaller than the partition count still steps by 1.
            int step = Math.Max(1, (maximum - minimum) / Math.Max(1, MouseWheelBarPartitions));
            if (e.Delta > 0)
                ScrollTo(curValue - step, ScrollEventType.SmallDecrement);
            else if (e.Delta < 0)
                ScrollTo(curValue + step, ScrollEventType.SmallIncrement);
            base.OnMouseWheel(e);
        }
    }
}

/*
 * Arranges the visible child controls of a WinForms container into a grid of equal cells, filled
 * left to right and top to bottom, and docks any MetroScrollBar child along the bottom or right
 * edge. GetPageSize measures how many cells fit in a given size and stores the column count and
 * cell sizes on the instance. Layout then reads that stored state, so GetPageSize must run for the
 * current size before Layout places controls. In expanded mode the cells stretch to share the full
 * width; otherwise fixed-size cells are centred horizontally.
 */
using FenreLor.Controls;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace FenreLor.Layouts
{
    public class FlowLayout : LayoutEngine, IControlLayout
    {
        public System.Drawing.Size DefaultCellSize { get; set; }
        public int PageSize { get; set; }
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        /// <summary>
        /// Size of a whole cell slot including its margins; Layout advances by this width and
        /// height from one cell to the next.
        /// </summary>
        private System.Drawing.SizeF CellDisplayAreaSize { get; set; }
        /// <summary>
        /// Size handed to each control; in expanded mode only the width stretches, and the height
        /// stays DefaultCellSize.Height.
        /// </summary>
        private System.Drawing.SizeF CellDisplaySize { get; set; }

        public Padding DefaultCellMargin { get; set; } = new Padding(0);

        public bool EnableCollaspsed { get; set; } = true;

        /// <summary>
        /// When true, cells widen so the columns fill the parent width; when false, cells keep
        /// DefaultCellSize and the leftover width is split evenly between both sides.
        /// </summary>
        public bool Expanded { get; set; } = true;

        private int GetCellAreaWidth()
        {
            return DefaultCellSize.Width + DefaultCellMargin.Horizontal;
        }

        private int GetCellAreaHeight()
        {
            return DefaultCellSize.Height + DefaultCellMargin.Vertical;
        }

        /// <summary>
        /// Counts the whole cells that fit after the parent's padding is removed. For example, a
        /// 500x300 size with 10-pixel padding leaves 480x280; 100x50 cells with 5-pixel margins
        /// take 110x60 each, giving 4 columns, 4 rows and a page of 16. Expanded, each slot becomes
        /// 120x70 and each control 110x50; otherwise slots stay 110x60.
        /// </summary>
        public int GetPageSize(MetroPanel parent, System.Drawing.Size newSize)
        {
            int parentWidth = newSize.Width - parent.Padding.Horizontal;
            int parentHeight = newSize.Height - parent.Padding.Vertical;

            int cellAreaWidth = GetCellAreaWidth();
            ColumnCount = parentWidth / cellAreaWidth;

            int cellAreaHeight = GetCellAreaHeight();
            RowCount = parentHeight / cellAreaHeight;

            int pageSize = ColumnCount * RowCount;
            PageSize = pageSize;

            if (Expanded)
            {
                CellDisplayAreaSize = new System.Drawing.SizeF(
                    (float)parentWidth / ColumnCount,
                    (float)parentHeight / RowCount);
                CellDisplaySize = new SizeF(
                    CellDisplayAreaSize.Width - DefaultCellMargin.Left - DefaultCellMargin.Right,
                    DefaultCellSize.Height);
            }
            else
            {
                CellDisplayAreaSize = new SizeF(
                    DefaultCellSize.Width + DefaultCellMargin.Horizontal,
                    DefaultCellSize.Height + DefaultCellMargin.Vertical);
                CellDisplaySize = DefaultCellSize;
            }

            return pageSize;
        }

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            Control parent = container as Control;
            Rectangle parentRectangle = parent.DisplayRectangle;
            PointF location = parentRectangle.Location;

            int columnInRow = 0;
            float left = 0;
            float top = 0;

            float emptyWidth = 0;

            if (!Expanded)
            {
                // With 4 slots of 110 in a 480-wide display area, emptyWidth is (480 - 440) / 2 =
                // 20, and every new row also starts at this offset.
                emptyWidth = (parentRectangle.Width - CellDisplayAreaSize.Width * ColumnCount) / 2;
                left = emptyWidth;
            }

            foreach (Control ctrl in parent.Controls)
            {
                if (!ctrl.Visible)
                    continue;

                // Scroll bars take no cell and do not advance columnInRow; they span the full edge
                // at their ScrollbarSize thickness.
                if (ctrl is MetroScrollBar)
                {
                    var scrollbar = ctrl as MetroScrollBar;

                    int size = scrollbar.ScrollbarSize;
                    if (scrollbar.Orientation == MetroScrollOrientation.Horizontal)
                    {
                        location.Y += parentRectangle.Height - size;
                        ctrl.Location = Point.Ceiling(location);
                        ctrl.Size = new Size(parentRectangle.Width, size);
                    }
                    else
                    {
                        location.X += parentRectangle.Width - size;
                        ctrl.Location = Point.Ceiling(location);
                        ctrl.Size = new Size(size, parentRectangle.Height);
                    }
                }
                else
                {
                    columnInRow++;

                    float xMargin = left + DefaultCellMargin.Left;
                    float yMargin = top + DefaultCellMargin.Top;

                    location.X += xMargin;
                    location.Y += yMargin;
                    PlaceInCell(ctrl, location, CellDisplaySize);

                    // After ColumnCount cells the next control moves down one slot height and back
                    // to the centred left offset.
                    if (columnInRow == ColumnCount)
                    {
                        left = emptyWidth;
                        top += CellDisplayAreaSize.Height;
                        columnInRow = 0;
                    }
                    else
                        left += CellDisplayAreaSize.Width;
                }

                // location is rebuilt from the display origin on every pass, so the offsets added
                // above never build up across controls.
                location.X = parentRectangle.X;
                location.Y = parentRectangle.Y;
            }
            // false tells WinForms that the parent does not need to be laid out again.
            return false;
        }

        /// <summary>
        /// Point.Ceiling rounds the position up while the size is truncated to whole pixels;
        /// AutoSize controls get their preferred size, with the cell as the constraint, instead of
        /// being forced to the cell size.
        /// </summary>
        private void PlaceInCell(Control c, PointF location, SizeF size)
        {
            c.Location = Point.Ceiling(location);
            Size s = new Size((int)size.Width, (int)size.Height);

            if (c.AutoSize)
                c.Size = c.GetPreferredSize(s);
            else
                c.Size = s;
        }
    }
}

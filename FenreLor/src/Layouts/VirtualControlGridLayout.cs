/*
 * Arranges virtual child controls in a grid of row and column definitions. Layout first works out
 * every column's ActualWidth and X and every row's ActualHeight and Y from the parent size. It
 * then reads each child's RowIndex, ColumnIndex, RowSpan and ColumnSpan from its LayoutDatas and
 * gives the child the rectangle covering those cells. Fixed tracks keep their size, while auto
 * tracks start at their minimum and then share the leftover space in proportion to their Width or
 * Height, scaled by DesignWidthRate or DesignHeightRate and capped at their maximum.
 */
using FenreLor.CanvasControls;
using FenreLor.Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FenreLor.Layouts
{
    public class ColumnDefinition
    {
        /// <summary>
        /// Left offset inside the parent, recomputed by SetAutoWidth on each layout as the running
        /// total of the earlier columns' ActualWidth.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Fixed pixel width, or, for an auto column, its weight in the leftover space.
        /// </summary>
        public int Width { get; set; }

        public int ActualWidth { get; set; }

        public bool AutoWidth { get; set; } = false;

        public int MinWidth { get; set; } = 0;

        public int MaxWidth { get; set; } = int.MaxValue;
    }

    public class RowDefinition
    {
        public int Y { get; set; }

        public int Height { get; set; }

        public int ActualHeight { get; set; }

        public bool AutoHeight { get; set; } = false;

        public int MinHeight { get; set; } = 0;

        public int MaxHeight { get; set; } = int.MaxValue;
    }

    public class VirtualControlGridLayout : IControlLayout
    {
        public List<RowDefinition> RowDefinitions { get; private set; } = new List<RowDefinition>();

        public List<ColumnDefinition> ColumnDefinitions { get; private set; } = new List<ColumnDefinition>();

        /// <summary>
        /// Divisor for the leftover width; each auto column gains its Width times the leftover
        /// divided by this value.
        /// </summary>
        public float DesignWidthRate { get; set; }

        public float DesignHeightRate { get; set; }

        public int GetPageSize(MetroPanel parent, Size newSize)
        {
            return 0;
        }

        public void InitLayout(object child, BoundsSpecified specified)
        {
        }

        public bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            VirtualControlCollection children = null;
            var parentSize = Size.Empty;

            if (container is VirtualControl)
            {
                var parent = container as VirtualControl;
                parentSize = parent.Size;
                children = parent.VirtualControls;
            }
            else if (container is VirtualControlContainer)
            {
                var parent = container as VirtualControlContainer;
                parentSize = parent.Size;
                children = parent.VirtualControls;
            }

            if (children == null)
                return false;

            // Tracks are sized before any child is placed, because placement reads X, Y and the
            // actual sizes.
            SetAutoWidth(parentSize.Width);
            SetAutoHeight(parentSize.Height);

            foreach (VirtualControl ctrl in children)
            {
                // Missing entries default to the first cell and a span of one.
                if (!ctrl.LayoutDatas.TryGetValue("RowIndex", out float rowIndex))
                {
                    rowIndex = 0;
                }

                if (!ctrl.LayoutDatas.TryGetValue("ColumnIndex", out float columnIndex))
                {
                    columnIndex = 0;
                }

                if (!ctrl.LayoutDatas.TryGetValue("RowSpan", out float rowSpan))
                {
                    rowSpan = 1.0f;
                }

                if (!ctrl.LayoutDatas.TryGetValue("ColumnSpan", out float columnSpan))
                {
                    columnSpan = 1.0f;
                }

                int x = 0;
                int y = 0;
                int width = 0;
                int height = 0;
                // Spans are clipped at the last definition; a start index past the end leaves the
                // position and size at 0.
                for (int i = (int)rowIndex; i < rowIndex + rowSpan && i < RowDefinitions.Count; i++)
                {
                    RowDefinition rowDefine = RowDefinitions[i];
                    if (i == rowIndex)
                    {
                        y = rowDefine.Y;
                    }
                    height += rowDefine.ActualHeight;
                }

                for (int i = (int)columnIndex; i < columnIndex + columnSpan && i < ColumnDefinitions.Count; i++)
                {
                    ColumnDefinition columnDefine = ColumnDefinitions[i];
                    if (i == columnIndex)
                    {
                        x = columnDefine.X;
                    }
                    width += columnDefine.ActualWidth;
                }

                ctrl.ClientRectangle = new Rectangle(x, y, width, height);
            }


            return false;
        }

        /// <summary>
        /// For example, take a parent width of 500, a fixed column of 100, an auto column of Width
        /// 1, and an auto column of Width 3 with MinWidth 40 and MaxWidth 200, with DesignWidthRate
        /// 4. The leftover is 500 - 100 - 40 = 360 and the rate is 90. The second column gets 90,
        /// and the third gets 40 + 270 = 310, capped to 200. The X values are then 0, 100 and 190.
        /// </summary>
        private void SetAutoWidth(float width)
        {
            var sizedDefines = new List<ColumnDefinition>();
            foreach (var define in ColumnDefinitions)
            {
                if (!define.AutoWidth)
                {
                    define.ActualWidth = define.Width;
                    width -= define.Width;
                }
                else if (define.MinWidth > 0)
                {
                    define.ActualWidth = define.MinWidth;
                    width -= define.MinWidth;
                    sizedDefines.Add(define);
                }
                else
                {
                    define.ActualWidth = 0;
                    sizedDefines.Add(define);
                }
            }

            // When the fixed and minimum widths already use up the width, auto columns keep their
            // minimum, or 0.
            if (width > 0)
            {
                sizedDefines = sizedDefines.OrderBy(o => o.MaxWidth).ToList();
                float widthRate = width / DesignWidthRate;
                foreach (var define in sizedDefines)
                {
                    float addedWidth = define.Width * widthRate;
                    float actualWidth = addedWidth + define.ActualWidth;
                    if (actualWidth > define.MaxWidth)
                    {
                        define.ActualWidth = define.MaxWidth;
                    }
                    else
                    {
                        define.ActualWidth = (int)actualWidth;
                    }
                }
            }

            // X values follow list order, not the order used for sizing above.
            float left = 0;
            foreach (var define in ColumnDefinitions)
            {
                define.X = (int)left;
                left += define.ActualWidth;
            }
        }

        /// <summary>
        /// Sizes rows the same way SetAutoWidth sizes columns, using Height, MinHeight, MaxHeight
        /// and DesignHeightRate.
        /// </summary>
        private void SetAutoHeight(float height)
        {
            var sizedDefines = new List<RowDefinition>();
            foreach (var define in RowDefinitions)
            {
                if (!define.AutoHeight)
                {
                    define.ActualHeight = define.Height;
                    height -= define.Height;
                }
                else if (define.MinHeight > 0)
                {
                    define.ActualHeight = define.MinHeight;
                    height -= define.MinHeight;
                    sizedDefines.Add(define);
                }
                else
                {
                    define.ActualHeight = 0;
                    sizedDefines.Add(define);
                }
            }

            if (height > 0)
            {
                sizedDefines = sizedDefines.OrderBy(o => o.MaxHeight).ToList();
                float heightRate = height / DesignHeightRate;
                foreach (var define in sizedDefines)
                {
                    float addedHeight = define.Height * heightRate;
                    float actualHeight = addedHeight + define.ActualHeight;
                    if (actualHeight > define.MaxHeight)
                    {
                        define.ActualHeight = define.MaxHeight;
                    }
                    else
                    {
                        define.ActualHeight = (int)actualHeight;
                    }
                }
            }

            float top = 0;
            foreach (var define in RowDefinitions)
            {
                define.Y = (int)top;
                top += define.ActualHeight;
            }
        }
    }
}

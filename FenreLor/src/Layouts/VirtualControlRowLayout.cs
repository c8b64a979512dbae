/*
 * Stacks virtual child controls in rows scaled from a design size. Layout groups children by the
 * RowIndex in their LayoutDatas, keeps the groups in the order their first member appears, and
 * orders each row by ColumnIndex. Each child's design width and height are cached from its first
 * ClientRectangle, then scaled by the ratio of the parent size to DesignSize and placed left to
 * right with scaled margins. Children that span several rows get their height only after those
 * rows are measured, through RowSpanSetter callbacks.
 */
using FenreLor.CanvasControls;
using FenreLor.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FenreLor.Layouts
{
    public class VirtualControlRowLayout : IControlLayout
    {
        public int GetPageSize(MetroPanel parent, Size newSize)
        {
            return 0;
        }

        public Size DesignSize { get; set; }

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

            float rowIndex = 0;
            float columnIndex = 0;

            var rowGroups = children.GroupBy(o =>
            {
                o.LayoutDatas.TryGetValue("RowIndex", out rowIndex);
                return rowIndex;
            });

            // For example, a 1000x600 parent with a 500x300 DesignSize doubles every width, height
            // and margin.
            float heightRate = (float)parentSize.Height / (float)DesignSize.Height;
            float widthRate = (float)parentSize.Width / (float)DesignSize.Width;

            var rowSpanSetters = new List<RowSpanSetter>();

            float left = 0;
            float top = 0;
            float width = 0;
            float height = 0;
            float rowMaxHeight = 0;
            foreach (var rowGroup in rowGroups)
            {
                var orderedControls = rowGroup.OrderBy(o =>
                {
                    o.LayoutDatas.TryGetValue("ColumnIndex", out float tempColumnIndex);
                    columnIndex = tempColumnIndex;
                    return columnIndex;
                }).ToList();

                left = 0;
                rowMaxHeight = 0;
                foreach (var ctrl in orderedControls)
                {
                    // The unscaled size is stored on the first layout, so later layouts scale from
                    // the design value and not from a previous result.
                    if (!ctrl.LayoutDatas.TryGetValue("width", out width))
                    {
                        width = ctrl.ClientRectangle.Width;
                        ctrl.LayoutDatas["width"] = width;
                    }
                    if (!ctrl.LayoutDatas.TryGetValue("height", out height))
                    {
                        height = ctrl.ClientRectangle.Height;
                        ctrl.LayoutDatas["height"] = height;
                    }
                    if (!ctrl.LayoutDatas.TryGetValue("RowSpan", out float rowSpan))
                    {
                        rowSpan = 1;
                        ctrl.LayoutDatas["RowSpan"] = rowSpan;
                    }

                    left += ctrl.Margin.Left * widthRate;
                    width = width * widthRate;
                    height = height * heightRate;
                    float scaledTopMargin = ctrl.Margin.Top * heightRate;

                    // A spanning child is laid out with height 0 and adds only its margin to this
                    // row's height; its real height is applied once its rows are done.
                    if (rowSpan > 1)
                    {
                        rowSpanSetters.Add(new RowSpanSetter()
                        {
                            RowSpan = (int)rowSpan,
                            SetHeightFunc = (float addheight) =>
                            {
                                ctrl.ClientRectangle = new Rectangle(ctrl.Location, new Size(ctrl.Size.Width, (int)(addheight - ctrl.Margin.Vertical)));
                            }
                        });

                        height = 0;
                    }

                    ctrl.ClientRectangle = new Rectangle((int)left, (int)(top + scaledTopMargin), (int)width, (int)height);

                    left += ctrl.Margin.Right * widthRate + width;

                    // The row height is the tallest scaled child plus its scaled vertical margins,
                    // and the next row starts below it.
                    if (rowMaxHeight < height + ctrl.Margin.Vertical * heightRate)
                    {
                        rowMaxHeight = height + ctrl.Margin.Vertical * heightRate;
                    }
                }


                top += rowMaxHeight;

                // Setters added in this row are counted here as well, so a RowSpan 2 child over
                // rows of 40 and 60 collects 100 and, with a vertical margin of 10, receives
                // height 90 while keeping ctrl.Location and its width.
                foreach (var setter in rowSpanSetters)
                {
                    if (setter.RowSpan > 0)
                    {
                        setter.Height += rowMaxHeight;
                        setter.RowSpan--;
                        if (setter.RowSpan == 0)
                        {
                            setter.SetHeightFunc(setter.Height);
                        }
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Pending height for a child that spans rows: RowSpan counts the rows still to add, Height
    /// accumulates their heights, and SetHeightFunc applies the total.
    /// </summary>
    public class RowSpanSetter
    {
        public int RowSpan { get; set; }

        public float Height { get; set; }

        public Action<float> SetHeightFunc { get; set; }
    }
}

/*
 * Positions virtual child controls by their Anchor styles, in the way WinForms anchoring works for
 * real controls. Layout collects the size and children of a VirtualControl or
 * VirtualControlContainer and passes each child to OnMeasureVirtualControlFixed. On a child's
 * first measurement, its size and its distances to all four parent edges are cached in
 * LayoutDatas. Later measurements reuse those cached values, so the child keeps the edge distances
 * from its first layout as the parent resizes.
 */
using FenreLor.CanvasControls;
using FenreLor.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace FenreLor.Layouts
{
    public class VirtualControlAnchorLayout : IControlLayout
    {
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

            // Any other container type leaves nothing to arrange.
            if (children == null)
                return false;

            foreach (VirtualControl ctrl in children)
            {
                OnMeasureVirtualControlFixed(ctrl, parentSize);
            }

            return false;
        }

        /// <summary>
        /// Cached keys are written only when absent, so x2 and y2 come from the newSize of the
        /// first call; for example, a 100-wide child at X 50 in a 400-wide parent stores x1 50 and
        /// x2 250.
        /// </summary>
        public virtual void OnMeasureVirtualControlFixed(VirtualControl control, Size newSize)
        {
            if (!control.LayoutDatas.TryGetValue("w", out float width))
            {
                width = control.Size.Width;
                control.LayoutDatas["w"] = width;
            }

            if (!control.LayoutDatas.TryGetValue("h", out float height))
            {
                height = control.Size.Height;
                control.LayoutDatas["h"] = height;
            }

            if (!control.LayoutDatas.TryGetValue("x1", out float x1))
            {
                x1 = control.ClientRectangle.X;
                control.LayoutDatas["x1"] = x1;
            }

            if (!control.LayoutDatas.TryGetValue("x2", out float x2))
            {
                x2 = newSize.Width - width - x1;
                control.LayoutDatas["x2"] = x2;
            }

            if (!control.LayoutDatas.TryGetValue("y1", out float y1))
            {
                y1 = control.ClientRectangle.Y;
                control.LayoutDatas["y1"] = y1;
            }

            if (!control.LayoutDatas.TryGetValue("y2", out float y2))
            {
                y2 = newSize.Height - height - y1;
                control.LayoutDatas["y2"] = y2;
            }

            float left = 0;
            float top = 0;
            float ctrlWidth = 0;
            float ctrlHeight = 0;

            bool isTop = AnchorStylesContains(control.Anchor, AnchorStyles.Top);
            bool isBottom = AnchorStylesContains(control.Anchor, AnchorStyles.Bottom);
            bool isLeft = AnchorStylesContains(control.Anchor, AnchorStyles.Left);
            bool isRight = AnchorStylesContains(control.Anchor, AnchorStyles.Right);

            // Anchored to both sides, the child stretches: at parent width 600, with x1 50 and x2
            // 250, it gets left 50 and width 600 - 50 - 250 = 300.
            if (isLeft && isRight)
            {
                left = x1;
                ctrlWidth = newSize.Width - x1 - x2;
            }
            else if (isLeft)
            {
                ctrlWidth = width;
                left = x1;
            }
            else if (isRight)
            {
                // Anchored to the right only, the child keeps its width and its right gap: with
                // the numbers above, left becomes 600 - 100 - 250 = 250.
                ctrlWidth = width;
                left = newSize.Width - width - x2;
            }
            else
            {
                // With no horizontal anchor, the free space is shared in the ratio of the cached
                // gaps: (600 - 100) / 300 * 50 gives left 83.33, truncated to 83; if both gaps are
                // zero, the child is pinned to the left edge.
                ctrlWidth = width;
                var horizontalGaps = x1 + x2;
                if (horizontalGaps != 0)
                    left = (newSize.Width - width) / horizontalGaps * x1;
                else
                    left = 0;
            }

            // Vertical placement follows the same four cases, using y1, y2 and the cached height.
            if (isTop && isBottom)
            {
                top = y1;
                ctrlHeight = newSize.Height - y1 - y2;
            }
            else if (isTop)
            {
                top = y1;
                ctrlHeight = height;
            }
            else if (isBottom)
            {
                top = newSize.Height - height - y2;
                ctrlHeight = height;
            }
            else
            {
                ctrlHeight = height;
                var verticalGaps = y1 + y2;
                if (verticalGaps != 0)
                    top = (newSize.Height - height) / verticalGaps * y1;
                else
                    top = 0;
            }

            // The float results are truncated to whole pixels here.
            control.ClientRectangle = new Rectangle((int)left, (int)top, (int)ctrlWidth, (int)ctrlHeight);
        }

        /// <summary>
        /// True when every flag of equalsStyles is set in ctrlStyles, so a combined Top|Left anchor
        /// counts as both Top and Left.
        /// </summary>
        private bool AnchorStylesContains(AnchorStyles ctrlStyles, AnchorStyles equalsStyles)
        {
            return (ctrlStyles & equalsStyles) == equalsStyles ||
                (ctrlStyles == equalsStyles);
        }
    }
}

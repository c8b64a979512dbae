/*
 * Hosts a tree of virtual controls on a panel. The container keeps the top-level collection,
 * delegates top-level placement to its layout object, paints every control itself, and turns the
 * panel's mouse events into hover, press, focus and click state on the controls under the pointer.
 */
using FenreLor.Controls;
using FenreLor.Layouts;
using FenreLor.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FenreLor.CanvasControls
{
    /// <summary>
    /// 虚拟控件容器
    /// </summary>
    public class VirtualControlContainer : MetroPanel
    {
        public VirtualControlContainer()
        {
            // Field initializers run before the constructor body, so layout already exists when it
            // is installed as the panel's engine.
            this.SetLayoutEngine(layout);
        }
        /// <summary>
        /// Top-level placement defaults to an anchor-based engine, which VirtualControlLayoutEngine
        /// can replace.
        /// </summary>
        private VirtualControlContainerLayout layout = new VirtualControlContainerLayout(new VirtualControlAnchorLayout());
        /// <summary>
        /// 控制器布局引擎
        /// </summary>
        public IControlLayout VirtualControlLayoutEngine
        {
            get { return layout.VirtualControlLayoutEngine; }
            set
            {
                layout.VirtualControlLayoutEngine = value;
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
                if (virtualControls == null)
                    virtualControls =
                        new VirtualControlCollection(this);
                return virtualControls;
            }
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            this.SuspendLayout();
            // Every control in the tree is hit-tested, not just the topmost one, so nested or
            // overlapping controls can all be hovered at the same time.
            foreach (var item in AllControls(this.VirtualControls))
            {
                if (item.PointInClientRectangle(e.Location))
                {
                    if (!item.IsHovered)
                        item.OnMouseEnter(e);
                    item.OnMouseMove(e);
                }
                else if (item.IsHovered)
                {
                    item.OnMouseLeave(e);
                }
            }
            base.OnMouseMove(e);
            this.ResumeLayout();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.SuspendLayout();
            // Every control under the pointer receives OnMouseDown, and a focused control outside
            // the pointer loses focus, so several controls can end up focused together.
            foreach (var item in AllControls(this.VirtualControls))
            {
                if (item.PointInClientRectangle(e.Location))
                {
                    item.OnMouseDown(e);
                }
                else if (item.IsFocused)
                {
                    item.OnLostFocus(e);
                }
            }
            base.OnMouseDown(e);
            this.ResumeLayout();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.SuspendLayout();
            // Reversed so that the search starts with the control painted last, which is drawn on
            // top.
            var all = AllControls(this.VirtualControls).Reverse().ToList();
            VirtualControl released = null;
            foreach (var item in all)
            {
                if (item.PointInClientRectangle(e.Location))
                {
                    item.OnMouseUp(e);
                    released = item;
                    break;
                }
            }
            // Only the topmost control that matches (the last painted) gets the release; every
            // other control stops showing pressed, without a Click, also when none matches.
            all.ForEach(o => { if (o != released) o.IsPressed = false; });
            base.OnMouseUp(e);
            this.ResumeLayout();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A size change invalidates the whole panel, because every virtual control is painted
            // in this panel's OnPaint.
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Each control paints before its children, in collection order, so later ones are
            // drawn over earlier ones.
            foreach (var item in AllControls(this.VirtualControls))
            {
                item.OnPaint(e);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // The engine placed the top-level controls; each then lays out its own children.
            foreach (var item in this.VirtualControls)
                item.OnLayout(levent);
        }

        /// <summary>
        /// Every virtual control, each followed by its children, depth first.
        /// </summary>
        private static IEnumerable<VirtualControl> AllControls(VirtualControlCollection controls)
        {
            foreach (var item in controls)
            {
                yield return item;
                foreach (var child in AllControls(item.VirtualControls))
                    yield return child;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Message 0x0f invalidates the whole panel before the base class handles it.
            if(m.Msg==0x0f)
            {
                this.Invalidate();
            }
            base.WndProc(ref m);
        }
    }
}

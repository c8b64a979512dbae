/*
 * Adapts any IControlLayout into a WinForms LayoutEngine by forwarding InitLayout and Layout to
 * the wrapped engine. When no engine is assigned, it does nothing and reports that the parent
 * needs no further layout. It does not page, so GetPageSize returns 0.
 */
using FenreLor.Controls;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace FenreLor.Layouts
{
    public class VirtualControlContainerLayout : LayoutEngine, IControlLayout
    {
        public VirtualControlContainerLayout(IControlLayout engine)
        {
            this.VirtualControlLayoutEngine = engine;
        }

        public IControlLayout VirtualControlLayoutEngine { get; set; }

        public override void InitLayout(object child, BoundsSpecified specified)
        {
            if (VirtualControlLayoutEngine != null)
                VirtualControlLayoutEngine.InitLayout(child, specified);
        }

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            if (VirtualControlLayoutEngine != null)
                return VirtualControlLayoutEngine.Layout(container, layoutEventArgs);

            return false;
        }

        public int GetPageSize(MetroPanel parent, Size newSize)
        {
            return 0;
        }
    }
}

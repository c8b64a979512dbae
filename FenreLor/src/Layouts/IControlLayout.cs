using FenreLor.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace FenreLor.Layouts
{
    /// <summary>
    /// Layout engine for virtual controls and MetroPanels. MetroPanel calls GetPageSize before
    /// each Layout.
    /// </summary>
    public interface IControlLayout
    {
        void InitLayout(object child, BoundsSpecified specified);

        bool Layout(object container, LayoutEventArgs layoutEventArgs);

        int GetPageSize(MetroPanel parent, Size newSize);
    }
}

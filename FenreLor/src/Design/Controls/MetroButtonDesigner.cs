namespace FenreLor.Design.Controls
{
    using System.Windows.Forms.Design;

    /// <summary>
    /// Designer of the Metro buttons; used at design time only.
    /// </summary>
    public class MetroButtonDesigner : ControlDesigner
    {
    }
}

namespace FenreLor.Drawing
{
    /// <summary>
    /// Font size of a MetroButton's text.
    /// </summary>
    public enum MetroButtonSize
    {
        Small,
        Medium,
        Tall
    }
}

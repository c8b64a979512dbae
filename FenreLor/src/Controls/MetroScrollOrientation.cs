namespace FenreLor.Controls
{
    /// <summary>
    /// Direction a MetroScrollBar scrolls in.
    /// </summary>
    public enum MetroScrollOrientation
    {
        Horizontal,
        Vertical
    }
}

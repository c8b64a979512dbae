namespace FenreLor.Drawing
{
    /// <summary>
    /// Font weight of a MetroButton's text.
    /// </summary>
    public enum MetroButtonWeight
    {
        Light,
        Regular,
        Bold
    }
}

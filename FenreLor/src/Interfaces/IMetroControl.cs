namespace FenreLor.Interfaces
{
    /// <summary>
    /// A themed control: Style names its entry in the theme.
    /// </summary>
    public interface IMetroControl
    {
        string Style { get; set; }

        bool UseSelectable { get; set; }
    }
}

namespace PeltaLin.Domain.Objects
{
    /// <summary>The owner row of an install: its account and the program version that last wrote its databases.</summary>
    public class Owner
    {
        public string Account { get; set; }

        public string Version { get; set; }
    }
}

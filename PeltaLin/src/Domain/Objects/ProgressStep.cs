namespace PeltaLin.Domain.Objects
{
    /// <summary>One step of a long task's progress.</summary>
    public class ProgressStep
    {
        public int Value { get; set; }

        public int Maximum { get; set; }

        public string Message { get; set; }

        public string MessageSource { get; set; }
    }
}

namespace Valbetra.Dornezo.Rtdb.Models
{
    /// <summary>
    /// Editor limits of a parameter, kept as the text they were read from.
    /// </summary>
    public class Range
    {
        public Range(ParameterNames name)
        {
            Name = name;
        }

        public ParameterNames Name { get; }

        public string Min { get; set; }

        public string Max { get; set; }
    }
}

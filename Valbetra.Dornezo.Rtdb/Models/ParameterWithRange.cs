namespace Valbetra.Dornezo.Rtdb.Models
{
    /// <summary>
    /// A parameter value with its editor limits. The range may be null.
    /// </summary>
    public class ParameterWithRange
    {
        public ParameterWithRange(ParameterRawData parameterRawData, Range range)
        {
            ParameterRawData = parameterRawData;
            Range = range;
        }

        public ParameterRawData ParameterRawData { get; }

        public Range Range { get; }
    }
}

namespace Valbetra.Dornezo.Rtdb.Models
{
    /// <summary>
    /// A parameter and its raw value, as read from or written to the board.
    /// </summary>
    public class ParameterRawData
    {
        public ParameterRawData(ParameterNames name, RawData data)
        {
            Name = name;
            Data = data;
        }

        public ParameterNames Name { get; }

        public RawData Data { get; }
    }
}

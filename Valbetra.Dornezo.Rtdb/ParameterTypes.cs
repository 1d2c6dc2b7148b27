namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// How the 32 raw bits of a parameter are read: unsigned, two's complement or IEEE-754 single.
    /// </summary>
    public enum ParameterTypes
    {
        UInt,
        Int,
        Float
    }
}

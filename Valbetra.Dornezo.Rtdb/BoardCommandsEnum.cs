namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// Commands written to ConfigurationControl. The same register takes the business logic mode
    /// codes (0 and up), so the commands start at 100.
    /// </summary>
    public enum BoardCommandsEnum : uint
    {
        Commission = 100,
        Temperature = 101,
        SummerFrostProtk = 102
    }
}

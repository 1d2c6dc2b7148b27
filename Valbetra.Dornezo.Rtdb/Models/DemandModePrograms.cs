namespace Valbetra.Dornezo.Rtdb.Models
{
    /// <summary>
    /// The demand mode presets.
    /// </summary>
    public enum DemandModePrograms
    {
        A1,
        A2,
        A3
    }
}

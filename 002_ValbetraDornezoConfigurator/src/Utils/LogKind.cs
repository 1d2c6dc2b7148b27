namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// вид журнала устройства
    /// </summary>
    public enum LogKind
    {
        /// <summary>
        /// Values are explicit from 0. There is one read-event delegate per kind.
        /// </summary>
        Alarm = 0,

        History = 1,

        Calibration = 2,

        FPCTest = 3
    }
}

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    /// <summary>
    /// результат запроса на чтение журнала
    /// </summary>
    public enum LogReadRequestResult
    {
        /// <summary>
        /// Rejected is 0, so a default-initialised value reads as rejected.
        /// </summary>
        Rejected = 0,

        Accepted = 1
    }
}

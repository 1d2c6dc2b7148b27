namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.

    using Rtdb.Logs;
    #endregion

    /// <summary>
    /// заглушка хранилища журнала истории
    /// </summary>
    public partial class HistoryStorageMock : IHistoryStorage, ILogStorage<HistoryLogHeader, HistoryLogEntry>
    {
        /// <summary>
        /// запиь в хранилише
        /// </summary>
        public int Count => 5;

        /// <summary>
        /// сортировать по времени
        /// </summary>
        public void SortByTimeStamp() { }
    }
}

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    #region Using Directives.

    using System;
    using System.Collections.Generic;
    using System.Linq;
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
        /// пять записей, по одной в час до текущего момента
        /// </summary>
        public IEnumerable<HistoryLogEntry> Entries =>
            Enumerable.Range(0, Count).Select(i => new HistoryLogEntry(DateTime.Now.AddHours(i - Count + 1)));

        /// <summary>
        /// сортировать по времени
        /// </summary>
        public void SortByTimeStamp() { }
    }
}

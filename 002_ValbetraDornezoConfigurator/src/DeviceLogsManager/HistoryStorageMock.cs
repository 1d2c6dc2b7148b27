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
        /// пять записей, по одной в час до текущего момента; значения разбирает парсер журнала,
        /// как слова, прочитанные с платы (температуры в десятых долях градуса)
        /// </summary>
        public IEnumerable<HistoryLogEntry> Entries =>
            Enumerable.Range(0, Count).Select(i => new HistoryParser().ParseEntry(
                (int)DateTime.Now.AddHours(i - Count + 1).ConvertToUnixTimestamp(),
                (ushort)(i % 2), (ushort)(1 - i % 2), (ushort)(i % 2), (ushort)(i / 3),
                (ushort)(190 + i * 5), (ushort)(215 - i * 3), (ushort)(60 + i * 10), (ushort)(180 + i * 4), (ushort)(120 + i * 2),
                (ushort)(1200 + i * 50), (ushort)(1100 + i * 40), (ushort)(1500 + i * 100), (ushort)(1400 + i * 100),
                (ushort)(45 + i), (ushort)(30 + i * 5), (ushort)(600 + i * 20), (ushort)(i * 10), (ushort)(i % 2 == 0 ? 0x00 : 0xFF)));

        /// <summary>
        /// сортировать по времени
        /// </summary>
        public void SortByTimeStamp() { }
    }
}

/*
 * Part of a history storage mock that hands out a fixed log header and keeps a settable maximum
 * count.
 */
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    /// <summary>
    /// HistoryStorage接口的实文件
    /// </summary>
    public partial class HistoryStorageMock : IHistoryStorage
    {

        public HistoryLogHeader Header
        {
            // Each read builds a new header from constant values, so callers never share one
            // instance.
            get
            {
                //保存设备最大的历史记录数目，因为读取时需要知道最大的记录数目
                HistoryLogHeader header = new HistoryLogHeader(54, 4);
                //记录一次历史的信息条目数目（包括历史信息做成一条历史记录时，历史信息的个数），如，历史记录要记录一个历史信息，一个intarray和一个real类的历史信息，总计4个条目
                return header;
            }
        }

        /// <summary>
        /// The Header getter never reads MaxCount, so setting it leaves the header unchanged.
        /// </summary>
        public int MaxCount { get; set; }
    }
}

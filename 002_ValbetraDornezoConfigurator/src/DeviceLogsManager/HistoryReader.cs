/*
 * Points the base LogReader at device addresses 0x0000 to 0x3C9FE for the history log, ending just
 * below the FPC test log range.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    internal class HistoryReader : LogReader
    {
        private const int StartAddress = 0x0000;
        private const int EndAddress = 0x3C9FE;

        public HistoryReader() : base(StartAddress, EndAddress)
        {
        }
    }
}

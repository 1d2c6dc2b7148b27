/*
 * Points the base LogReader at device addresses 0x3CA00 to 0x3CC00, where the FPC test log is
 * read.
 */
namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    internal class FPCTestReader : LogReader
    {
        private const int StartAddress = 0x3CA00;
        private const int EndAddress = 0x3CC00;

        public FPCTestReader() : base(StartAddress, EndAddress)
        {
        }
    }
}

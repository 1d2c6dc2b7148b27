/*
 * Defines the history log reader by handing the LogReader base constructor a start address of 0
 * and an end address of 248318.
 */
using Valbetra.Dornezo.Configurator.Communicator;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Ektos.Communication.Core;
using Ektos.Communication.Modbus.DataTypes;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    class HistoryReader : LogReader
    {
        const int StartAddress = 0;
        const int EndAddress = 248318;

        public HistoryReader()
            : base(StartAddress, EndAddress)
        {

        }

    }
}

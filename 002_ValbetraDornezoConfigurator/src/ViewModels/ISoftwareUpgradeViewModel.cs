/*
 * Software upgrade contract. It holds version strings for the firmware, HAC1 and the PC app, plus
 * the firmware version as a uint, a HAC1 presence flag, a SystemIdRtdbDataHandler and a settable
 * Dispatcher. ReadRequest, WriteRequest and UpdateChanged carry requests out.
 */
using System;
using System.Windows.Threading;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface ISoftwareUpgradeViewModel
    {
        event Action ReadRequest;
        event Action<bool> UpdateChanged;
        event Action<ParameterRawData[]> WriteRequest;

        bool HAC1IsPresent { get; set; }
        Dispatcher Dispatcher { get; set; }
        string FirmwareVersion { get; set; }
        string HAC1Version { get; set; }
        string PCAppVersion { get; set; }
        SystemIdRtdbDataHandler SystemID { get; set; }
        uint UintFirmwareVersion { get; set; }
    }
}

/*
 * Version panel contract with settable firmware, PC application and HAC1 versions, the firmware
 * also as a uint, plus WriteRequest for raw parameters and UpdateChanged carrying a flag.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Rtdb.Models;
    using System;

    public interface ISoftwareUpgradeViewModel
    {
        /// <summary>
        /// Unlike on IConfiguratorViewModel, the Dispatcher here is settable.
        /// </summary>
        System.Windows.Threading.Dispatcher Dispatcher { get; set; }

        string FirmwareVersion { get; set; }

        uint UintFirmwareVersion { get; set; }

        string PCAppVersion { get; set; }

        string HAC1Version { get; set; }

        bool HAC1IsPresent { get; set; }

        event System.Action<ParameterRawData[]> WriteRequest;

        event Action<bool> UpdateChanged;
    }
}

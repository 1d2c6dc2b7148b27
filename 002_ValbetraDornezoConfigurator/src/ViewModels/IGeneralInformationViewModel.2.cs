/*
 * Status bar contract: role, board name and serial number, business-logic state, connection and
 * demo flags, with UpdateTransportState pushing the transport's HardwarePeripheryState in.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using Valbetra.Dornezo.Core;
    using Valbetra.Dornezo.Rtdb;
    using Ektos.Communication.Core;

    public interface IGeneralInformationViewModel : IObserver, IRtdbDependent
    {
        Roles Role { get; set; }
        string BoardName { get; set; }
        string BoardSerialNumber { get; set; }
        BoardBusinessLogicStates BoardBusinessLogic { get; }

        bool IsConnected { get; }
        string Information { get; }
        bool IsDemo { get; }
        /// <summary>
        /// Takes a HardwarePeripheryState from the communication layer, not a bool, so the caller
        /// passes the whole transport state.
        /// </summary>
        void UpdateTransportState(HardwarePeripheryState transportState);
    }
}

/*
 * Status contract for the board: name, serial number, role, demo and connection flags, business
 * logic state and an information text. UpdateTransportState passes in the hardware periphery state
 * from the Ektos communication layer.
 */
using System;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IGeneralInformationViewModel : Core.IObserver, IRtdbDependent
    {
        BoardBusinessLogicStates BoardBusinessLogic { get; }

        bool IsConnected { get; }

        bool IsDemo { get; }

        Roles Role { get; set; }

        string BoardName { get; set; }

        string BoardSerialNumber { get; set; }
        string Information { get; }

        #region Methods

        void UpdateTransportState(Ektos.Communication.Core.HardwarePeripheryState transportState);

        #endregion
    }
}

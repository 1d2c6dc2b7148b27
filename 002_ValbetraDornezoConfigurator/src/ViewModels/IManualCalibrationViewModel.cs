/*
 * Declares the view model for manual air-flow calibration, holding one AirFlowViewModel for supply
 * and one for exhaust. It exposes the current ManualCalibSteps value, an information message and
 * NextCommand, and raises events for speed, flow and reference-value changes, initialisation,
 * entry, exit and steps.
 */
using System;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using System.Windows;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    #region AirFlow
    public interface IManualCalibrationViewModel:ICitizen, IRtdbDependent
    {
        AirFlowViewModel SupAirFlowVm { get; }
        AirFlowViewModel ExAirFlowVm { get; }
        event SupplyExhaustValueChangedHandler SpeedChanged;
        event SupplyExhaustValueChangedHandler FlowChanged;
        event SupplyExhaustValueChangedHandler RefValsChanged;
        event InitHandler InitHadler;
        event Action RequestReadCurrentBoardSpeed;
        event Action Enter;
        event Action Exit;
        event Action Stepped;
        bool IsRunning { get; }
        /// <summary>
        /// IsVisible and Role are the only settable properties.
        /// </summary>
        bool IsVisible { get; set; }
        void SetSpeedEnabled(bool value);
        string InformationMessage { get; }
        ManualCalibSteps Step { get; }
        ICommand NextCommand { get; }
        void SetStepConMenEx();
        Roles Role { get; set; }
    }
    #endregion
}

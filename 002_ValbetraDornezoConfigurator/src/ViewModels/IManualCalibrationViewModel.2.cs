/*
 * Declares the manual calibration wizard: NextCommand sits alongside Step, a ManualCalibSteps
 * value, and exhaust and supply air-flow view models hold the values. Speed, reference-value and
 * flow changes leave through three events that share one handler shape.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using Valbetra.Dornezo.Configurator.Models;
    using Valbetra.Dornezo.Configurator.Policy;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Argument order is exhaust first and supply second, for all three events that use this
    /// handler.
    /// </summary>
    public delegate void SupplyExhaustValueChangedHandler(double exhoust, double supply);

    /// <summary>
    /// Argument order is maximum, minimum, exhaust, supply, so the maximum comes before the
    /// minimum.
    /// </summary>
    public delegate void InitHandler(double speedMax, double speedMin, double exSpeed, double supSpeed);

    /// <summary>
    /// No member has an explicit value, so Enter is 0 and Repeat is 10; reordering members changes
    /// every number after the move.
    /// </summary>
    public enum ManualCalibSteps
    {
        Enter,
        AB,
        CountDown,
        ConMenEx,
        EntDesEx,
        AdjEx,
        ConMenSp,
        EntDesSp,
        AnjSp,
        Exit,
        Repeat
    };

    public interface IManualCalibrationViewModel: ICitizen, IRtdbDependent
    {
        System.Windows.Input.ICommand NextCommand { get; }

        ManualCalibSteps Step { get; }

        AirFlowViewModel ExAirFlowVm { get; }

        AirFlowViewModel SupAirFlowVm { get; }

        bool IsVisible { get; set; }

        bool IsRunning { get; }

        string InformationMessage { get; }

        event Action Enter;

        event Action Exit;

        event SupplyExhaustValueChangedHandler SpeedChanged;

        event SupplyExhaustValueChangedHandler RefValsChanged;

        event SupplyExhaustValueChangedHandler FlowChanged;

        event Action RequestReadCurrentBoardSpeed;

        event Action Stepped;

        event InitHandler InitHadler;

        void SetStepConMenEx();

        void SetSpeedEnabled(bool value);
    }
}

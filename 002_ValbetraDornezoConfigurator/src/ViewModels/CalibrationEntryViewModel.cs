/*
 * Holds one calibration log record for display. The constructor fixes the time stamp and the two
 * values, and turns the result and state enums into localized text. Unknown values get a separate
 * "unknown" text. Flow is the only value that can change after construction and the only one that
 * notifies the view.
 */
using GalaSoft.MvvmLight;
using Valbetra.Dornezo.Configurator.Properties;
using System;
using System.ComponentModel;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public sealed class CalibrationEntryViewModel : ViewModelBase
    {
        #region Fields
        private uint _flow;
        #endregion Fields

        #region Constructors
        public CalibrationEntryViewModel(DateTime timeStamp, CalibrationState calibrationState, CalibrationResult calibrationResult, int prmEx, int prmSup)
        {
            TimeStamp = timeStamp;
            PrmExhaust = prmEx;
            PrmSupply = prmSup;
            // Flow starts at 0 and is set later through the Flow property.
            _flow = 0;
            // Any result other than Ok or Fail gets the unknown result text.
            switch (calibrationResult)
            {
                case CalibrationResult.Ok:
                    Result = Resources.ServoflowCalibration_CalibrationResultOk;
                    break;
                case CalibrationResult.Fail:
                    Result = ResourcesUniq.ServoflowCalibration_CalibrationResultFail;
                    break;
                default:
                    Result = ResourcesUniq.ServoflowCalibration_CalibrationResultUnknown;
                    break;
            }
            // Any state other than Initial or Weekly gets the unknown state text.
            switch (calibrationState)
            {
                case CalibrationState.Initial:
                    State = Resources.ServoflowCalibration_CalibrationStateInitial;
                    break;
                case CalibrationState.Weekly:
                    State = Resources.ServoflowCalibration_CalibrationStateWeekly;
                    break;
                default:
                    State = ResourcesUniq.ServoflowCalibration_CalibrationStateUnknown;
                    break;
            }
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Set once in the constructor; these properties raise no change notifications.
        /// </summary>
        public DateTime TimeStamp { get; private set; }
        public int PrmExhaust { get; private set; }
        public int PrmSupply { get; private set; }
        public string Result { get; private set; }
        public string State { get; private set; }
        [Localizable(false)]
        public uint Flow
        {
            get { return _flow; }
            // Raises Flow's change on every set, even when the value is the same.
            set
            {
                _flow = value;
                RaisePropertyChanged("Flow");
            }
        }
        #endregion Properties
    }
}
